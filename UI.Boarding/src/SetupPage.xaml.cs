/*
 * Opening setup page. ResetUI requests a 920 by 550 window, stops the entrance animations and
 * moves the logo and texts back to their start. The Setup button plays the OutAnimation
 * storyboard, and its completion advances the flow.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using UI.Interfaces;

namespace UI.Boarding
{
    /// <summary>
    ///     Interaction logic for SetupPage.xaml
    /// </summary>
    public partial class SetupPage : BoardingPage
    {
        private IBoardingTheme ThemeRef { get; }

        public SetupPage(IBoardingTheme theme)
        {
            DataContext = ThemeRef = theme;

            InitializeComponent();
        }

        public override void ResetUI()
        {
            OnWantsResize(new WantsResizeArgs(920, 550));

            // Stop all animations first
            Logo.BeginAnimation(Canvas.TopProperty, null);
            MainTitle.BeginAnimation(OpacityProperty, null);
            Subtitle.BeginAnimation(OpacityProperty, null);
            SetupBtn.BeginAnimation(OpacityProperty, null);

            // Without the null animations above, these local values would be masked by whatever
            // the finished animations still hold.
            Canvas.SetTop(Logo, 187);
            MainTitle.Opacity = 0;
            Subtitle.Opacity = 0;
            SetupBtn.Opacity = 0;
        }

        private void Setup_Click(object sender, RoutedEventArgs e)
        {
            (Resources["OutAnimation"] as Storyboard).Begin();
        }

        private void FadeOut_Completed(object sender, EventArgs e)
        {
            OnWantsToGoForward();
        }
    }

}

/*
 * Boarding page that asks for a 920 by 550 window. On Next it plays the OutAnimation storyboard
 * from its resources, and it advances the flow only when the fade-out finishes.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using UI.Interfaces;

namespace UI.Boarding
{
    /// <summary>
    ///     Interaction logic for GetAppPage.xaml
    /// </summary>
    public partial class GetAppPage : BoardingPage
    {
        private IBoardingTheme ThemeRef { get; }

        public GetAppPage(IBoardingTheme theme)
        {
            DataContext = ThemeRef = theme;

            InitializeComponent();
        }

        public override void ResetUI()
        {
            OnWantsResize(new WantsResizeArgs(920, 550));

            // Passing null removes any running or held animation; otherwise the opacity set below
            // would stay masked by the animated value.
            DevicesImg.BeginAnimation(OpacityProperty, null);
            DevicesLabels.BeginAnimation(OpacityProperty, null);

            DevicesImg.Opacity = 0;
            DevicesLabels.Opacity = 0;
        }

        private void Next_Click(object sender, RoutedEventArgs e)
        {
            (Resources["OutAnimation"] as Storyboard).Begin();
        }

        private void FadeOut_Completed(object sender, EventArgs e)
        {
            OnWantsToGoForward();
        }
    }

}

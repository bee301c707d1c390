/*
 * Animated quote page. ResetUI requests a 920 by 550 window and puts the quote, hero and logo back
 * at their starting state. When the fade-in completes, the OutAnimation storyboard starts, and its
 * completion advances the flow.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using UI.Interfaces;

namespace UI.Boarding
{
    /// <summary>
    ///     Interaction logic for QuotePage.xaml
    /// </summary>
    public partial class QuotePage : BoardingPage
    {
        private IBoardingTheme ThemeRef { get; }

        public QuotePage(IBoardingTheme theme)
        {
            DataContext = ThemeRef = theme;

            InitializeComponent();
        }

        public override void ResetUI()
        {
            OnWantsResize(new WantsResizeArgs(920, 550));

            // Stop all animations first
            QuoteTxt.BeginAnimation(OpacityProperty, null);
            // Removing these animations lets the local positions and opacity set below take
            // effect.
            Hero.BeginAnimation(Canvas.LeftProperty, null);
            Logo.BeginAnimation(Canvas.LeftProperty, null);

            QuoteTxt.Opacity = 0;
            // A left of 920 equals the page width, so Hero starts just past the right edge.
            Canvas.SetLeft(Hero, 920);
            Canvas.SetLeft(Logo, 388);
        }

        private void FadeIn_Completed(object sender, EventArgs e)
        {
            (Resources["OutAnimation"] as Storyboard).Begin();
        }

        private void Animations_Completed(object sender, EventArgs e)
        {
            OnWantsToGoForward();
        }
    }
}

/*
 * Runs the connect page, which the controller treats as the discovery page. ResetUI puts every
 * animated element back at its start state so the page looks the same each time it is shown. Back
 * and manual WiFi both play the same fade-out, and when it completes a flag set by the back button
 * decides whether the page asks to go back or to open manual WiFi. The radio signal animation runs
 * from the end of the fade-in until the fade-out starts.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using UI.Interfaces;

namespace UI.Boarding
{
    public partial class ConnectPage : BoardingPage
    {
        #region Props

        private IBoardingTheme ThemeRef { get; }
        /// <summary>
        /// Set by the back button, then read and cleared once the fade-out ends; false means the
        /// fade-out came from the manual WiFi button.
        /// </summary>
        private bool GoBackClicked { get; set; }

        #endregion

        public ConnectPage(IBoardingTheme theme) {
            ThemeRef = theme;
            DataContext = ThemeRef;
            IsDiscoveryPage = true;

            InitializeComponent();
        }

        public override void ResetUI() {
            // Asks the owner for a 920 by 550 page area; under the controller, the window also
            // gets the title bar height added.
            OnWantsResize(new WantsResizeArgs(920, 550));

            // Restores the support button to its compact form, which among other things undoes the
            // 100 left shift a failed support action applies.
            SupportBtn.Content = "?";
            SupportBtn.Width = 35;
            SupportBtn.Padding = new Thickness(0);
            SupportBtn.FontSize = 14;
            Canvas.SetLeft(SupportBtn, 261);

            // Passing null removes any running or held animation on each property, so the local
            // values set below take effect instead of values left over from the last fade.
            MainTitle.BeginAnimation(UIElement.OpacityProperty, null);
            Subtitle.BeginAnimation(UIElement.OpacityProperty, null);
            BackBtn.BeginAnimation(UIElement.OpacityProperty, null);
            SupportBtn.BeginAnimation(UIElement.OpacityProperty, null);
            WiFiView.BeginAnimation(Canvas.TopProperty, null);
            WiFiView.BeginAnimation(UIElement.OpacityProperty, null);
            OrView.BeginAnimation(UIElement.OpacityProperty, null);
            USBView.BeginAnimation(Canvas.TopProperty, null);
            USBView.BeginAnimation(UIElement.OpacityProperty, null);

            MainTitle.Opacity = 1;
            Subtitle.Opacity = 1;
            BackBtn.Opacity = 1;
            SupportBtn.Opacity = 1;
            // Start positions: the WiFi view sits off the top edge and the USB view lower down,
            // and both are hidden along with the or view.
            Canvas.SetTop(WiFiView, -200);
            WiFiView.Opacity = 0;
            OrView.Opacity = 0;
            Canvas.SetTop(USBView, 494);
            USBView.Opacity = 0;
        }

        #region Helpers

        /// <summary>
        /// Stops the signal loop before starting the exit storyboard, whose completion handler
        /// decides where to go next.
        /// </summary>
        private void FadeOut() {
            (Resources["RadioSignalAnimation"] as System.Windows.Media.Animation.Storyboard).Stop();
            (Resources["OutAnimation"] as System.Windows.Media.Animation.Storyboard).Begin();
        }
        #endregion

        #region Actions

        private void Back_Click(object sender, RoutedEventArgs e) {
            GoBackClicked = true;
            FadeOut();
        }
        private void ManualWiFi_Click(object sender, RoutedEventArgs e) {
            FadeOut();
        }
        #endregion

        #region Events

        private void FadeIn_Completed(object sender, EventArgs e) {
            (Resources["RadioSignalAnimation"] as System.Windows.Media.Animation.Storyboard).Begin();
        }
        private void FadeOut_Completed(object sender, EventArgs e) {
            if (GoBackClicked) {
                // Cleared before the event is raised, so a later fade-out, for example after
                // returning to this page, defaults to manual WiFi unless back is clicked again.
                GoBackClicked = false;
                OnWantsToGoBack();
            } else {
                OnWantsManualWiFi();
            }
        }

        private void SupportBtn_Click(object sender, RoutedEventArgs e) {
            bool success = BoardingWindow.SupportAction(sender as Button, ThemeRef);

            if (!success) {
                // Each failed support action moves the button 100 further left, and ResetUI puts
                // it back at 261.
                Canvas.SetLeft(SupportBtn, Canvas.GetLeft(SupportBtn) - 100);
            }
        }
        #endregion
    }
}

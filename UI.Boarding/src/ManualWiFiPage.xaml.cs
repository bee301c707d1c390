using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Media.Animation;
using UI.Interfaces;

namespace UI.Boarding
{
    /// <summary>
    /// Tells the user what to enter on the device to connect over Wi-Fi by hand: the name and the
    /// IPv4 addresses of this computer.
    /// </summary>
    public partial class ManualWiFiPage : BoardingPage
    {
        #region Props

        private IBoardingTheme ThemeRef { get; }
        private ISettings SettingsRef { get; }

        #endregion

        public ManualWiFiPage(IBoardingTheme theme, ISettings settings) {
            ThemeRef = theme;
            SettingsRef = settings;
            DataContext = new { ThemeRef, SettingsRef };

            InitializeComponent();
        }

        public override void ResetUI() {
            OnWantsResize(new WantsResizeArgs(650, 400));

            // The fade-out holds the view at zero, so its animation is removed before the page is
            // shown again; the fade-in starts when the page is loaded.
            MainView.BeginAnimation(OpacityProperty, null);
            MainView.Opacity = 0;
            BackBtn.IsEnabled = true;

            // Addresses change with the network, so they are read again on every visit.
            ComputerName.Text = Environment.MachineName;
            List<string> addresses = LocalIPv4Addresses();
            Addresses.Text = addresses.Count > 0 ? string.Join(Environment.NewLine, addresses) : "No network connection";
        }

        #region Helpers

        /// <summary>
        /// IPv4 addresses of the interfaces that are up, leaving out loopback.
        /// </summary>
        private static List<string> LocalIPv4Addresses() {
            List<string> addresses = new List<string>();
            try {
                foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces()) {
                    if (nic.OperationalStatus != OperationalStatus.Up || nic.NetworkInterfaceType == NetworkInterfaceType.Loopback) continue;

                    foreach (UnicastIPAddressInformation info in nic.GetIPProperties().UnicastAddresses) {
                        if (info.Address.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(info.Address)) {
                            addresses.Add(info.Address.ToString());
                        }
                    }
                }
            } catch (NetworkInformationException) {
            }
            return addresses;
        }

        private void FadeIn() {
            DoubleAnimation fadeIn = new DoubleAnimation(0, 1, ThemeRef.ManualWiFiFadeInDuration) {
                BeginTime = ThemeRef.ManualWiFiFadeInDelay
            };
            MainView.BeginAnimation(OpacityProperty, fadeIn);
        }

        private void FadeOut() {
            DoubleAnimation fadeOut = new DoubleAnimation(0, ThemeRef.ManualWiFiFadeOutDuration) {
                BeginTime = ThemeRef.ManualWiFiFadeOutDelay
            };
            fadeOut.Completed += FadeOut_Completed;
            MainView.BeginAnimation(OpacityProperty, fadeOut);
        }
        #endregion

        #region Events

        private void ManualWiFiPage_Loaded(object sender, RoutedEventArgs e) {
            FadeIn();
        }

        private void Back_Click(object sender, RoutedEventArgs e) {
            // Disabled until the next ResetUI, so a second click cannot start another fade-out.
            BackBtn.IsEnabled = false;
            FadeOut();
        }

        private void FadeOut_Completed(object sender, EventArgs e) {
            OnWantsToGoBack();
        }
        #endregion
    }
}

/*
 * Boarding page that shows the current Wi-Fi network and offers buttons to continue, to enter
 * Wi-Fi manually, or to open support. The constructor decodes two Wi-Fi status icons once from
 * pack resources, and UpdateNetworkName swaps between them whenever the caller reports a network
 * name or null. ResetUI requests a 650 by 400 window and restores the support button's compact
 * look.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using UI.Interfaces;

namespace UI.Boarding
{
    /// <summary>
    ///     Interaction logic for DiscoveryPage.xaml
    /// </summary>
    public partial class DiscoveryPage : BoardingPage
    {
        private BitmapSource WiFiImg { get; }
        private BitmapSource WiFiOffImg { get; }
        private IBoardingTheme ThemeRef { get; }
        private ISettings SettingsRef { get; }

        public DiscoveryPage(IBoardingTheme theme, ISettings settings)
        {
            ThemeRef = theme;
            SettingsRef = settings;
            // The anonymous object exposes ThemeRef and SettingsRef as properties the XAML
            // bindings can reach by those names.
            DataContext = new {ThemeRef, SettingsRef};
            IsDiscoveryPage = true;

            var wifiLogo = new BitmapImage();
            wifiLogo.BeginInit();
            // Both icons are fully initialised before InitializeComponent, so they are ready
            // before any status update.
            wifiLogo.UriSource = new Uri("pack://application:,,,/UI.Boarding;component/Resources/WiFi@2x.png");
            wifiLogo.EndInit();
            WiFiImg = wifiLogo;

            var wifiOFF = new BitmapImage();
            wifiOFF.BeginInit();
            wifiOFF.UriSource = new Uri("pack://application:,,,/UI.Boarding;component/Resources/WiFi-Off@2x.png");
            wifiOFF.EndInit();
            WiFiOffImg = wifiOFF;

            InitializeComponent();
        }

        public override void ResetUI()
        {
            OnWantsResize(new WantsResizeArgs(650, 400));
            SupportBtn.Content = "?";
            SupportBtn.Width = 26;
            SupportBtn.Padding = new Thickness(0);
            SupportBtn.FontSize = 14;
        }

        public void UpdateNetworkName(string newName)
        {
            // A null name means there is no network, so the off icon and a fixed label replace the
            // name.
            if (newName == null)
            {
                NetStateImg.Source = WiFiOffImg;
                NetState.Text = "Wi-Fi: Off";
            }
            else
            {
                NetStateImg.Source = WiFiImg;
                NetState.Text = newName;
            }
        }

        #region Buttons

        private void ConnInfo_Click(object sender, RoutedEventArgs e)
        {
            OnWantsToGoForward();
        }

        private void ManualWiFi_Click(object sender, RoutedEventArgs e)
        {
            OnWantsManualWiFi();
        }

        private void SupportBtn_Click(object sender, RoutedEventArgs e)
        {
            // The sender is cast with as, so a sender that is not a Button arrives as null.
            BoardingWindow.SupportAction(sender as Button, ThemeRef);
        }
        #endregion
    }

}

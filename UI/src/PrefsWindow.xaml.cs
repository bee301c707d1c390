/*
 * Preferences dialog that writes each checkbox change straight into the shared ISettings instance
 * and offers a reset to suggested values. The constructor builds an anonymous DataContext holding
 * the settings and two visibility values computed once. The suggested-preferences area is hidden
 * when the theme reports IsLuna, and the legacy settings area is hidden when HIDEnabled is null.
 * Click handlers copy the clicked box's state to the matching setting, so nothing is buffered and
 * there is no separate save step.
 */
using System.Windows;
using System.Windows.Controls;
using UI.Interfaces;

namespace UI
{
    /// <summary>
    /// Interaction logic for PrefsWindow.xaml
    /// </summary>
    public partial class PrefsWindow : Window
    {
        private ISettings SettingsRef { get; }
        private bool IsLuna { get; }

        public PrefsWindow(ISettings settings, IProjectTheme theme)
        {
            IsLuna = theme.IsLuna;
            // The anonymous object has no change notification, so the two visibilities stay as
            // computed here even if HIDEnabled changes later in this window.
            DataContext = new
            {
                SettingsRef = settings,
                SuggestedPreferencesVisibility = IsLuna ? Visibility.Hidden : Visibility.Visible,
                LegacySettingsVisibility = settings.HIDEnabled == null ? Visibility.Hidden : Visibility.Visible
            };

            SettingsRef = settings;
            InitializeComponent();
        }

        private void ManualWiFi_Click(object sender, RoutedEventArgs e)
        {
            SettingsRef.ManualWiFiOptionInHome = ManualWiFi.IsChecked.Value;
        }

        private void CloseToSysTray_Click(object sender, RoutedEventArgs e)
        {
            SettingsRef.CloseToSysTray = CloseToSysTray.IsChecked.Value;
        }

        private void RetinaMode_Click(object sender, RoutedEventArgs e)
        {
            SettingsRef.RetinaModeEnabled = RetinaMode.IsChecked.Value;
        }

        private void RevokeAccess_Click(object sender, RoutedEventArgs e)
        {
            SettingsRef.RevokeAccessToKnownDevices();
        }

        private void GPUDiff_Click(object sender, RoutedEventArgs e)
        {
            SettingsRef.GPUDiffEnabled = GPUDiff.IsChecked.Value;
        }
        private void HighResInput_Click(object sender, RoutedEventArgs e)
        {
            SettingsRef.HIDEnabled = HighResInput.IsChecked.Value;
        }

        async private void SuggestedBtn_Click(object sender, RoutedEventArgs e)
        {
            // While the reset runs, the button shows an indeterminate progress bar as wide as the
            // button, drawn with the application's UI.AccentBrush resource; the text is put back
            // after the await.
            SuggestedBtn.Content = new ProgressBar
            {
                Width = (sender as Button).Width,
                Height = 18,
                Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Transparent),
                Foreground = (System.Windows.Media.Brush)Application.Current.Resources["UI.AccentBrush"],
                IsIndeterminate = true
            };
            // Passes true when IsLuna is set and null otherwise, never false.
            await SettingsRef.ResetToSuggested(IsLuna ? (bool?)true : null);
            SuggestedBtn.Content = "Suggested settings";
        }
    }
}

/*
 * A drop-down menu button offering the same interactions as the tray menu. Each item carries the
 * name of its DesiredInteraction in its Tag, and one shared handler raises WantsInteraction with
 * it; Exit raises WantsExit. Preferences and manual WiFi start hidden, like in the tray, and the
 * updates item exists only in packaged builds.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using UI.Interfaces;

namespace UI.Controls
{
    public partial class AppMenu : UserControl
    {
        public enum DesiredInteraction
        {
            ShowAbout,
            ShowPreferences,
            ShowSoftwareUpdate,
            ShowManualWiFiConnect,
            ShowVitals,
            ShowLogFiles,
            ShowMissingFramework,
            ShowRetinaTest,
            ShowSystemReport,
            ShowFeedback
        }

        public event EventHandler<DesiredInteraction> WantsInteraction;
        public event EventHandler WantsExit;

        private bool prefsEnabled = false;
        public bool PrefsEnabled
        {
            get => prefsEnabled;
            set
            {
                prefsEnabled = value;
                UpdateItems();
            }
        }

        private bool manualWiFiEnabled = false;
        public bool ManualWiFiEnabled
        {
            get => manualWiFiEnabled;
            set
            {
                manualWiFiEnabled = value;
                UpdateItems();
            }
        }

        public AppMenu()
        {
            InitializeComponent();
            UpdateItems();
        }

        private void UpdateItems()
        {
            PrefsItem.Visibility = PrefsEnabled ? Visibility.Visible : Visibility.Collapsed;
            UpdatesItem.Visibility = AppInstance.IsPackaged ? Visibility.Visible : Visibility.Collapsed;
            // The separator closes the preferences and updates group, so it goes when both are
            // hidden and no two separators sit next to each other.
            PrefsGroupSeparator.Visibility = (PrefsEnabled || AppInstance.IsPackaged) ? Visibility.Visible : Visibility.Collapsed;
            ManualWiFiItem.Visibility = ManualWiFiEnabled ? Visibility.Visible : Visibility.Collapsed;
        }

        private void Item_Click(object sender, RoutedEventArgs e)
        {
            if (!(sender is MenuItem item) || !(item.Tag is string name)) return;
            WantsInteraction?.Invoke(this, Enum.Parse<DesiredInteraction>(name));
        }

        private void Exit_Click(object sender, RoutedEventArgs e) => WantsExit?.Invoke(this, EventArgs.Empty);
    }
}

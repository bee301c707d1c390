/*
 * Shows a failure page bound to an anonymous object holding the theme, a support mailto link and
 * the log-link flag. Its reveal button opens the app's local data folder in Explorer.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using UI.Interfaces;

namespace UI
{
    /// <summary>
    /// Interaction logic for FailurePage.xaml
    /// </summary>
    public partial class FailurePage : Page
    {
        private BundleID BundleID { get; }
        public bool ShowingRevealLogs { get; }
        public FailurePage(IProjectTheme theme, BundleID bundleID, string topic, bool revealLogsLink = false, Exception e=null)
        {
            BundleID = bundleID;
            ShowingRevealLogs = revealLogsLink;
            // When an exception is passed, its full ToString text becomes the mail body. Otherwise
            // the link carries only a subject.
            string body = e != null ? $"&body={Uri.EscapeDataString(e.ToString())}" : "";

            DataContext = new { theme, Link = $"mailto:{theme.SupportEmail}?subject={theme.ProjectName} [Windows] {topic} help{body}", ShowingRevealLogs };

            InitializeComponent();
        }

        private void RevealLogs_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("explorer.exe", Storage.LocalAppDataFolder(BundleID));
        }
    }
}

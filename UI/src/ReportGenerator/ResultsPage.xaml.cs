/*
 * A results page that shows the theme and a support mail link through an anonymous DataContext.
 * Its reveal link opens, in Explorer, the folder holding the report. That folder path is passed
 * through Storage.AdjustedPath with the bundle ID first.
 */
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using UI.Interfaces;

namespace UI.ReportGenerator
{
    /// <summary>
    /// Logique d'interaction pour ResultsPage.xaml
    /// </summary>
    public partial class ResultsPage : Page
    {
        #region ReportPath support
        private string ReportPath { get; }
        #endregion

        #region BundleID support
        private BundleID BundleID { get; }
        #endregion

        #region Constructor
        /// <summary>
        /// The mail link's subject is the project name followed by " [Windows] Performance Report".
        /// For example, a project named Foo gives "Foo [Windows] Performance Report".
        /// </summary>
        public ResultsPage(IProjectTheme theme, BundleID bundleID, string reportPath)
        {
            this.ReportPath = reportPath;
            this.BundleID = bundleID;
            // The anonymous object is the binding source.
            this.DataContext = new
            {
                Theme = theme,
                MailToUri = "mailto:" + theme.SupportEmail + "?subject=" + theme.ProjectName + " [Windows] Performance Report"
            };
            this.InitializeComponent();
        }
        #endregion

        #region Event Handlers
        private void RevealReportLink_Click(object sender, RoutedEventArgs e)
        {
            string directoryName = Storage.AdjustedPath(Directory.GetParent(this.ReportPath).FullName, this.BundleID);
            Process.Start("explorer.exe", directoryName);
        }
        #endregion
    }
}

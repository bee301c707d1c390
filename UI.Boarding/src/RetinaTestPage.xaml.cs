/*
 * Boarding page that hosts a Retina performance test inside the InnerView frame. On load it shows
 * a spinner; the caller then reports either a result or a failure. Each outcome navigates
 * InnerView to a matching page and reveals the button that advances the flow.
 */
using System;
using UI.Interfaces;
using UI.RetinaProfiler;
using System.Windows;

namespace UI.Boarding
{
    /// <summary>
    ///     Interaction logic for RetinaTestPage.xaml
    /// </summary>
    public partial class RetinaTestPage : BoardingPage
    {
        /// <summary>
        /// Hides the inherited routed Loaded event; this one is raised only after the spinner page
        /// has loaded inside InnerView, not when this page itself loads.
        /// </summary>
        public event EventHandler Loaded;

        private IBoardingTheme ThemeRef { get; }
        private BundleID BundleID { get; set; }

        public RetinaTestPage(IBoardingTheme theme, BundleID bundleID)
        {
            DataContext = ThemeRef = theme;
            BundleID = bundleID;

            // base.Loaded names the inherited routed event, because the Loaded declared above
            // hides it.
            base.Loaded += RetinaTestPage_Loaded;

            InitializeComponent();
        }

        public void ShowResult(int fps, bool supported)
        {
            InnerView.Navigate(new ResultsPage(fps, supported));
            var state = supported ? "enabled" : "disabled";
            // For example, supported true gives "Based on the test, we've enabled support for
            // Retina display".
            ActionTaken.Text = $"Based on the test, we've {state} support for Retina display";
            ActionFrame.Visibility = MainBtn.Visibility = Visibility.Visible;
        }

        public void ShowFailure()
        {
            InnerView.Navigate(new FailurePage(ThemeRef, BundleID, "retina boarding test", false));
            MainBtn.Visibility = Visibility.Visible;
        }

        private void RetinaTestPage_Loaded(object sender, RoutedEventArgs e)
        {
            var spinner = new SpinnerPage("Testing Retina performance...");
            spinner.Loaded += (object s, RoutedEventArgs args) => Loaded?.Invoke(this, EventArgs.Empty);
            InnerView.Navigate(spinner);
        }

        private void MainBtn_Click(object sender, RoutedEventArgs e)
        {
            OnWantsToGoForward();
        }

        public override void ResetUI()
        {
            OnWantsResize(new WantsResizeArgs(920, 550));
        }
    }

}

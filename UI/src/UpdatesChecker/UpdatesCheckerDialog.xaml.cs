/*
 * Dialog that shows the progress and outcome of an update check as pages navigated in View. On
 * load it shows a spinner and raises Ready, and the caller then shows the up-to-date, available or
 * failure page. Only the available page ends the dialog itself, setting DialogResult to the user's
 * install choice.
 */
using System;
using System.Windows;
using UI.Interfaces;

namespace UI.UpdatesChecker
{
    public partial class UpdatesCheckerDialog : Window
    {
        private IProjectTheme ThemeRef { get; }
        private BundleID BundleID { get; }

        public event EventHandler Ready;

        public UpdatesCheckerDialog(IProjectTheme theme, BundleID bundleID)
        {
            ThemeRef = theme;
            BundleID = bundleID;
            Loaded += UpdatesCheckerDialog_Loaded;
            InitializeComponent();
        }

        public void ShowUpToDate()
        {
            View.Navigate(new SimpleSuccessPage("The application is up to date!"));
        }

        public void ShowAvailable()
        {
            var page = new AvailablePage(ThemeRef);
            page.Resolved += Available_Resolved;
            View.Navigate(page);
        }

        private void Available_Resolved(object sender, bool wantsUpdate)
        {
            DialogResult = wantsUpdate;
            Close();
        }

        public void ShowFailure(Exception e)
        {
            View.Navigate(new FailurePage(ThemeRef, BundleID, "updates check", false, e));
        }

        private void UpdatesCheckerDialog_Loaded(object sender, RoutedEventArgs e)
        {
            View.Navigate(new SpinnerPage("Checking for updates..."));
            // Ready fires after the spinner is in place, so the caller's check begins with
            // progress already shown.
            Ready?.Invoke(this, EventArgs.Empty);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Animation;
using UI.Interfaces;

namespace UI.Boarding.DepsInstallation
{
    /// <summary>
    /// Lists the missing dependencies and lets the user install them or skip. The app does the
    /// installation on InstallationRequested and reports back through the OnInstallation methods,
    /// which may be called off the UI thread.
    /// </summary>
    public partial class DepsInstallationPage : BoardingPage
    {
        #region Events

        public event EventHandler InstallationRequested;
        #endregion

        #region Props

        private IBoardingTheme ThemeRef { get; }
        private BundleID BundleID { get; }
        private ISettings SettingsRef { get; }
        private List<Dependency> Deps { get; }
        /// <summary>
        /// The success animation in progress, if any; ResetUI clears it so that it no longer moves
        /// forward when it completes.
        /// </summary>
        private Storyboard SuccessAnimation { get; set; }
        /// <summary>
        /// Set once the installation has succeeded or the user has skipped or continued, so that a
        /// later reset of boarding passes the page over.
        /// </summary>
        private bool Done { get; set; }

        public override bool ShouldBeSkipped => Done;

        #endregion

        public DepsInstallationPage(IBoardingTheme theme, BundleID bundleID, ISettings settings, List<Dependency> deps) {
            ThemeRef = theme;
            BundleID = bundleID;
            SettingsRef = settings;
            Deps = deps;
            DataContext = new { ThemeRef, SettingsRef, Deps };

            InitializeComponent();
        }

        public override void ResetUI() {
            OnWantsResize(new WantsResizeArgs(920, 550));

            if (SuccessAnimation != null) {
                SuccessAnimation.Stop(this);
                SuccessAnimation = null;
            }
            SuccessText.BeginAnimation(OpacityProperty, null);
            SuccessText.Opacity = 0;
            SuccessText.Visibility = Visibility.Collapsed;

            InstallingText.Visibility = Visibility.Collapsed;
            ErrorsView.Visibility = Visibility.Collapsed;
            ErrorsRebootText.Visibility = Visibility.Collapsed;
            ErrorsList.ItemsSource = null;

            InstallBtn.IsEnabled = true;
            SkipBtn.IsEnabled = true;
            SkipBtn.Visibility = Visibility.Visible;
            ContinueBtn.Visibility = Visibility.Collapsed;
        }

        #region Installation Results

        public void OnInstallationSucceeded(bool needsReboot) {
            Dispatcher.Invoke(() => {
                Done = true;
                InstallingText.Visibility = Visibility.Collapsed;
                ErrorsView.Visibility = Visibility.Collapsed;

                SuccessText.Text = needsReboot
                    ? "The components were installed. Restart this computer to finish the installation."
                    : "The components were installed.";
                SuccessText.Visibility = Visibility.Visible;

                // Both delays count from the start, so the fade-out may begin while the fade-in
                // is still running; it then starts from the current opacity.
                DoubleAnimation fadeIn = new DoubleAnimation(0, 1, ThemeRef.DepsInstallationSuccessFadeInDuration) {
                    BeginTime = ThemeRef.DepsInstallationSuccessFadeInDelay
                };
                DoubleAnimation fadeOut = new DoubleAnimation(0, ThemeRef.DepsInstallationSuccessFadeOutDuration) {
                    BeginTime = ThemeRef.DepsInstallationSuccessFadeOutDelay
                };
                Storyboard animation = new Storyboard();
                foreach (DoubleAnimation fade in new[] { fadeIn, fadeOut }) {
                    Storyboard.SetTarget(fade, SuccessText);
                    Storyboard.SetTargetProperty(fade, new PropertyPath(OpacityProperty));
                    animation.Children.Add(fade);
                }
                animation.Completed += (object sender, EventArgs e) => {
                    // A ResetUI since the start has dropped or replaced this animation.
                    if (SuccessAnimation != animation) return;
                    SuccessAnimation = null;
                    OnWantsToGoForward();
                };

                SuccessAnimation = animation;
                animation.Begin(this, true);
            });
        }

        public void OnInstallationFailed(List<string> errors, bool needsReboot) {
            Dispatcher.Invoke(() => {
                InstallingText.Visibility = Visibility.Collapsed;

                ErrorsList.ItemsSource = errors;
                ErrorsRebootText.Visibility = needsReboot ? Visibility.Visible : Visibility.Collapsed;
                ErrorsView.Visibility = Visibility.Visible;

                // Install stays available to retry; Continue replaces Skip to move on.
                InstallBtn.IsEnabled = true;
                SkipBtn.Visibility = Visibility.Collapsed;
                ContinueBtn.Visibility = Visibility.Visible;
            });
        }

        public void OnInstallationSkipped() {
            Dispatcher.Invoke(() => {
                Done = true;
                OnWantsToGoForward();
            });
        }
        #endregion

        #region Buttons

        private void Install_Click(object sender, RoutedEventArgs e) {
            InstallingText.Visibility = Visibility.Visible;
            ErrorsView.Visibility = Visibility.Collapsed;
            InstallBtn.IsEnabled = false;
            SkipBtn.IsEnabled = false;
            ContinueBtn.Visibility = Visibility.Collapsed;

            InstallationRequested?.Invoke(this, EventArgs.Empty);
        }

        private void Skip_Click(object sender, RoutedEventArgs e) {
            Done = true;
            OnWantsToGoForward();
        }

        private void Continue_Click(object sender, RoutedEventArgs e) {
            Done = true;
            OnWantsToGoForward();
        }
        #endregion
    }
}

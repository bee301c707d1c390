using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UI.Interfaces;

namespace UI.Boarding
{
    /// <summary>
    /// Window hosting the boarding pages; the pages go into the View frame of the template and the
    /// controller resizes and moves the window as they ask.
    /// </summary>
    public partial class BoardingWindow : TalvirioWindow
    {
        #region Props

        private IBoardingTheme ThemeRef { get; }
        private bool InAppCloseRequested { get; set; }

        #endregion

        public BoardingWindow(IBoardingTheme theme) {
            ThemeRef = theme;

            InitializeComponent();
            Title = ThemeRef.ProjectName;

            // The controller navigates to the first page before Show, and View only exists once
            // the template is applied.
            ApplyTemplate();
            Closing += BoardingWindow_Closing;
        }

        #region Support

        /// <summary>
        /// Opens a support mail. When that fails, the button shows the support address instead so
        /// the user can still write to it; the pages restore the button in their ResetUI.
        /// </summary>
        public static bool SupportAction(Button button, IBoardingTheme theme) {
            try {
                // The subject is escaped because its spaces would otherwise split the argument.
                Process.Start("explorer.exe", $"mailto:{theme.SupportEmail}?subject={Uri.EscapeDataString(theme.SupportEmailSubject)}");
                return true;
            } catch (Exception) {
                button.Content = theme.SupportEmail;
                button.Width = 200;
                button.Padding = new Thickness(8, 0, 8, 0);
                button.FontSize = 12;
                return false;
            }
        }
        #endregion

        #region Exit

        protected override void AppMenu_WantsExit(object sender, EventArgs e) {
            AskShutdownApp();
        }

        protected override void OnCloseClick(object sender, ExecutedRoutedEventArgs e) {
            AskShutdownApp();
        }

        /// <summary>
        /// Marking the close as in-app, as BoardingController.Stop does, lets the Closing handler
        /// allow it instead of asking the user.
        /// </summary>
        public new void Close() {
            InAppCloseRequested = true;
            base.Close();
        }

        /// <summary>
        /// Any close not started by the app, as Alt+F4 or the taskbar, is cancelled and turned into
        /// the exit confirmation, so the app never runs on with its boarding window closed.
        /// </summary>
        private void BoardingWindow_Closing(object sender, CancelEventArgs e) {
            if (!InAppCloseRequested) {
                e.Cancel = true;
                AskShutdownApp();
            }
        }

        private void AskShutdownApp() {
            ExitDialog exitDialog = new ExitDialog(ThemeRef.ProjectName) {
                Title = ThemeRef.ProjectName,
                Owner = this
            };
            // A null dialog result, as from closing the dialog, counts as No.
            if (exitDialog.ShowDialog().GetValueOrDefault()) {
                // Set before Shutdown so the Closing handler does not cancel it and ask again.
                InAppCloseRequested = true;
                Application.Current.Shutdown();
            }
        }
        #endregion
    }
}

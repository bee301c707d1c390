/*
 * A window that shows one of three reused pages (plug, configuring or settings), chosen from
 * ILuna's current state. Each ILuna event is passed to the UI thread through Dispatcher.Invoke and
 * then re-runs UpdateUIState. The Loaded handler does the first navigation if no event has done it
 * already. Closing is intercepted, so a close that this class did not start turns into an exit
 * prompt. Close and a confirmed shutdown set InAppCloseRequested so that their own close goes
 * through.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using UI.Interfaces;

namespace UI.Luna
{
    /// <summary>
    /// Logique d'interaction pour LunaWindow.xaml
    /// </summary>
    public partial class LunaWindow : TalvirioWindow
    {
        #region SettingsRef support
        private ISettings SettingsRef { get; }
        #endregion

        #region ThemeRef support
        public IBoardingTheme ThemeRef { get; }
        #endregion

        #region LunaRef support
        private ILuna LunaRef { get; }
        #endregion

        #region PlugPage support
        private PlugPage PlugPage { get; }
        #endregion

        #region ConfiguringPage support
        private ConfiguringPage ConfiguringPage { get; }
        #endregion

        #region SettingsPage support
        private SettingsPage SettingsPage { get; }
        #endregion

        #region InAppCloseRequested support
        /// <summary>
        /// Set just before any close that this class starts itself, so that LunaWindow_Closing lets
        /// that close through instead of cancelling it.
        /// </summary>
        private bool InAppCloseRequested { get; set; } = false;
        #endregion

        #region ClosingHooked support
        /// <summary>
        /// Stops LunaWindow_Closing from being attached again on each later Show.
        /// </summary>
        private bool ClosingHooked { get; set; } = false;
        #endregion

        #region Navigated support
        /// <summary>
        /// Set once an ILuna event has navigated, so a later Loaded does not redo the navigation.
        /// </summary>
        private bool Navigated { get; set; } = false;
        #endregion

        #region Replugging support
        /// <summary>
        /// Set when a replug is requested, and cleared on reaching the configuring or settings
        /// page. While it is set, an unplugged state leaves the current page in place.
        /// </summary>
        private bool Replugging { get; set; } = false;
        #endregion

        #region Constructor
        public LunaWindow(ISettings settings, IBoardingTheme theme, ILuna luna)
        {
            this.SettingsRef = settings;
            this.ThemeRef = theme;
            this.LunaRef = luna;

            // The pages are built once and reused on each navigation. PlugPage gets its ReplugMode
            // set again before each visit.
            this.PlugPage = new PlugPage(this.ThemeRef, null);
            this.ConfiguringPage = new ConfiguringPage(this.ThemeRef);
            this.SettingsPage = new SettingsPage(this.LunaRef);
            // Handlers are attached before InitializeComponent. An event that arrives while View
            // is still null is dropped by the handlers' null check, and Loaded then navigates.
            this.LunaRef.Plugged += this.LunaRef_Event;
            this.LunaRef.ShouldReplugChanged += this.LunaRef_ShouldReplugChanged;
            this.LunaRef.Streamable += this.LunaRef_Event;
            this.LunaRef.SetupProgressChanged += this.LunaRef_SetupProgressChanged;
            this.Loaded += this.LunaWindow_Loaded;
            this.InitializeComponent();
        }
        #endregion

        #region Event Handlers
        protected override void AppMenu_WantsExit(object sender, EventArgs e)
        {
            this.AskShutdownApp();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.AppMenu.PrefsEnabled = true;
        }

        private void LunaRef_SetupProgressChanged(object sender, float e)
        {
            // Invoke runs the update on the window's thread and blocks the raising thread until it
            // finishes. Progress only refreshes the page and never navigates.
            Dispatcher.Invoke(new Action(() => {
                if (!(this.View is null))
                {
                    this.ConfiguringPage.UpdateProgress(e);
                }
            }));
        }

        private void LunaWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.Navigated)
            {
                return;
            }

            this.UpdateUIState();
        }

        private void LunaRef_ShouldReplugChanged(object sender, bool shouldReplug)
        {
            // Only a change to true acts here. A false value leaves the flag and the page alone,
            // and UpdateUIState clears the flag later.
            if (shouldReplug)
            {
                this.Replugging = true;
                this.LunaRef_Event(sender, shouldReplug);
            }
        }

        /// <summary>
        /// Plugged, Streamable and replug requests all share this handler. The bool argument is not
        /// read; the page is chosen from LunaRef's current state.
        /// </summary>
        private void LunaRef_Event(object sender, bool d)
        {
            Dispatcher.Invoke(new Action(() => {
                if (!(this.View is null))
                {
                    this.Navigated = true;
                    this.UpdateUIState();
                }
            }));
        }
        #endregion

        #region Methods
        /// <summary>
        /// The checks run in priority order: unplugged, replug needed, still setting up, ready. For
        /// example, a plugged device with ShouldReplug true gets the plug page in replug mode, even
        /// if it is streamable.
        /// </summary>
        private void UpdateUIState()
        {
            if (!this.LunaRef.IsPlugged)
            {
                // While Replugging is set, an unplugged state returns without navigating, so
                // whatever page is shown stays.
                if (this.Replugging)
                {
                    return;
                }
                this.PlugPage.ReplugMode = false;
                this.View.Navigate(this.PlugPage);
            }
            else if (this.LunaRef.ShouldReplug)
            {
                this.PlugPage.ReplugMode = true;
                this.View.Navigate(this.PlugPage);
            }
            else if (!this.LunaRef.IsStreamable)
            {
                this.Replugging = false;
                // The progress is copied before navigating, so the page does not open with a value
                // left from an earlier visit.
                this.ConfiguringPage.UpdateProgress(this.LunaRef.SetupProgress);
                this.View.Navigate(this.ConfiguringPage);
            }
            else
            {
                // As does reaching settings straight from the replug page.
                this.Replugging = false;
                this.View.Navigate(this.SettingsPage);
            }
        }

        /// <summary>
        /// Declared without override, so this method, Activate and Close run only when called on a
        /// LunaWindow reference, not through a Window reference.
        /// </summary>
        public void Show()
        {
            base.Show();
            if (this.ClosingHooked)
            {
                return;
            }
            this.Closing += this.LunaWindow_Closing;
            this.ClosingHooked = true;
        }

        public void Activate()
        {
            // A window hidden to the tray is shown again first, which also hooks Closing through
            // Show.
            if (base.IsVisible == false)
            {
                this.Show();
            }
            if (this.WindowState == WindowState.Minimized)
            {
                SystemCommands.RestoreWindow(this);
            }
            base.Activate();
        }

        public void Close()
        {
            // Setting the flag first makes LunaWindow_Closing allow this close.
            this.InAppCloseRequested = true;
            base.Close();
        }

        private void LunaWindow_Closing(object sender, CancelEventArgs e)
        {
            // Closes this class did not start, such as Alt+F4 or the system menu, are cancelled
            // and replaced by the exit prompt.
            if (!this.InAppCloseRequested)
            {
                e.Cancel = true;
                this.AskShutdownApp();
            }
        }

        protected override void OnCloseClick(object sender, ExecutedRoutedEventArgs e)
        {
            // With CloseToSysTray set, the close button only hides the window, and Activate can
            // bring it back.
            if (this.SettingsRef.CloseToSysTray)
            {
                base.Hide();
            }
            else
            {
                this.AskShutdownApp();
            }
        }

        private void AskShutdownApp()
        {
            ExitDialog exitDialog = new ExitDialog(this.ThemeRef.ProjectName) {
                Title = this.ThemeRef.ProjectName,
                Owner = this
            };
            // ShowDialog returns a nullable bool, and null or false counts as declining. The flag
            // is set before Shutdown so that the Closing handler does not cancel the close that
            // Shutdown causes.
            if (exitDialog.ShowDialog().GetValueOrDefault())
            {
                this.InAppCloseRequested = true;
                Application.Current.Shutdown();
            }
        }
        #endregion
    }
}

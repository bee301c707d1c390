/*
 * Asks the user to plug the device in or, in replug mode, to unplug it and plug it in again. With
 * a device given, the page asks to move forward as soon as the device reports being plugged, and
 * it is skipped when the device is already plugged and no replug is needed. Without a device it
 * only displays the request.
 */
using System;
using UI.Interfaces;

namespace UI.Luna
{
    public partial class PlugPage : BoardingPage
    {
        private IBoardingTheme ThemeRef { get; }
        private ILuna LunaRef { get; }

        private bool replugMode = false;
        public bool ReplugMode
        {
            get => replugMode;
            set
            {
                replugMode = value;
                // The app sets this from device events, off the UI thread.
                Dispatcher.Invoke(new Action(UpdateMessage));
            }
        }

        public override bool ShouldBeSkipped => !ReplugMode && (LunaRef?.IsPlugged ?? false);

        public PlugPage(IBoardingTheme theme, ILuna luna)
        {
            DataContext = ThemeRef = theme;
            LunaRef = luna;

            InitializeComponent();
            UpdateMessage();

            if (LunaRef != null)
            {
                LunaRef.Plugged += LunaRef_Plugged;
            }
        }

        public void UnsubscribeFromLuna()
        {
            if (LunaRef != null)
            {
                LunaRef.Plugged -= LunaRef_Plugged;
            }
        }

        public override void ResetUI()
        {
            OnWantsResize(new WantsResizeArgs(500, 500));
        }

        private void UpdateMessage()
        {
            Message.Text = ReplugMode
                ? "Unplug the device, then plug it in again."
                : "Plug the device into this computer.";
        }

        /// <summary>
        /// Device events come off the UI thread, so the request is marshalled through the
        /// dispatcher. Only the subscriber of the current page acts on it.
        /// </summary>
        private void LunaRef_Plugged(object sender, bool plugged)
        {
            if (!plugged) return;
            Dispatcher.Invoke(new Action(() => OnWantsToGoForward()));
        }
    }
}

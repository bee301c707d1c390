/*
 * Coordinates one main StarGateWindow on the selected monitor with a DisplaySelectionWindow on
 * each other monitor, all shown from the constructor. Choosing a selection window swaps monitors
 * between it and the main window. The selection windows follow the main window, hiding when it
 * raises Hidden and reappearing when it raises Restored. DismissUICancelSwitch is non-null exactly
 * while a delayed minimize is pending; ScheduleUIDismissal sets it, and cancelling or the timer's
 * completion clears it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using UI.Interfaces;

namespace UI
{
    public class StarGateController
    {
        public StarGateWindow StarGateWindow { get; }
        private List<DisplaySelectionWindow> SelectionWindows { get; }
        private CancellationTokenSource? DismissUICancelSwitch { get; set; }
        private TimeSpan DismissUIDelay { get; } = TimeSpan.FromSeconds(0.5);

        public StarGateController(
            State state,
            IStargateCalcs stargateCalcs,
            ISettings settings,
            IStargateTheme theme,
            Monitor selectedMonitor,
            List<Monitor> restOfMonitors)
        {
            StarGateWindow = new StarGateWindow(selectedMonitor, state, stargateCalcs, settings, theme);
            StarGateWindow.Hidden += StarGateWindow_Hidden;
            StarGateWindow.Restored += StarGateWindow_Restored;
            SelectionWindows = new List<DisplaySelectionWindow>();
            foreach (Monitor monitor in restOfMonitors)
            {
                var displaySelectionWindow = new DisplaySelectionWindow(monitor);
                SelectionWindows.Add(displaySelectionWindow);
                displaySelectionWindow.Selected += Monitor_Selected;
                displaySelectionWindow.Show();
            }
            StarGateWindow.Show();
        }

        #region Public methods

        public void Show()
        {
            if (!StarGateWindow.IsVisible)
            {
                StarGateWindow.Show();
                foreach (DisplaySelectionWindow window in SelectionWindows)
                {
                    if (!window.IsVisible)
                    {
                        window.Show();
                    }
                }
            }

            // Maximize is called whether or not the window was just shown.
            StarGateWindow.Maximize();
        }

        public void Close()
        {
            StarGateWindow.Close();
            foreach (DisplaySelectionWindow window in SelectionWindows)
            {
                window.Close();
            }
        }

        public void ScheduleUIDismissal()
        {
            // A pending dismissal is never replaced, so repeated calls within the delay keep the
            // first timer.
            if (DismissUICancelSwitch != null || !StarGateWindow.IsVisible || StarGateWindow.WindowState == WindowState.Minimized || StarGateWindow.Topmost)
            {
                // someone already scheduled but not cancelled it
                // or we're already minimized or set to TopMost
                return;
            }
            DismissUICancelSwitch = new CancellationTokenSource();
            // FromCurrentSynchronizationContext makes the continuation run on the scheduling
            // thread's context, and it throws if that thread has none.
            Task.Delay(DismissUIDelay, DismissUICancelSwitch.Token).ContinueWith(task =>
            {
                if (!task.IsCanceled)
                {
                    // Checked again after the delay because the window may have been hidden or
                    // minimized meanwhile.
                    if (StarGateWindow.IsVisible && StarGateWindow.WindowState != WindowState.Minimized)
                    {
                        StarGateWindow.Minimize();
                    }
                    DisposeDismissUICancelSwitch();
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// If scheduled earlier, cancels the scheduled dismissal of the UI. Otherwise does nothing.
        /// </summary>
        public void CancelUIDismissal()
        {
            // Cancel ends the delay as canceled, so its continuation skips the minimize; clearing
            // the source then allows a new schedule.
            DismissUICancelSwitch?.Cancel();
            DisposeDismissUICancelSwitch();            
        }

        #endregion

        #region Private methods

        private void DisposeDismissUICancelSwitch()
        {
            if (DismissUICancelSwitch != null)
            {
                DismissUICancelSwitch.Dispose();
                DismissUICancelSwitch = null;
            }
        }

        private void StarGateWindow_Hidden(object? sender, EventArgs e)
        {
            // We remove the UI component responsible for returning to the menu
            foreach (DisplaySelectionWindow window in SelectionWindows)
            {
                window.Hide();
            }
        }

        private void StarGateWindow_Restored(object? sender, EventArgs e)
        {
            // Cancels any pending dismissal so the window is not minimized right after being
            // brought back.
            CancelUIDismissal();
            foreach (DisplaySelectionWindow window in SelectionWindows)
            {
                window.Show();
            }
        }

        private void Monitor_Selected(object? sender, Monitor monitor)
        {
            // Senders that are not a DisplaySelectionWindow are ignored.
            if (sender is DisplaySelectionWindow theOneWindow)
            {
                // The selection window is moved first, while StarGateWindow.Monitor still names
                // the old screen, so the two windows trade places with their content hidden during
                // the move.
                theOneWindow.HideContent();
                StarGateWindow.HideContent();
                theOneWindow.MoveToScreen(StarGateWindow.Monitor);
                StarGateWindow.MoveToScreen(monitor);
                theOneWindow.ShowContent();
                StarGateWindow.ShowContent();
            }
        }

        #endregion
    }
}

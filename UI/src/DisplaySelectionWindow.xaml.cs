/*
 * Shows a per-monitor overlay for choosing a screen. Each window covers one monitor, lets clicks
 * pass through its body and shows a popup whose button raises Selected with this window's monitor.
 * Any attempt to close it is cancelled unless it comes through this class's own Close. Show and
 * Hide also open and close the popup alongside the window.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;

namespace UI
{
    public partial class DisplaySelectionWindow : Window
    {
        #region Events
        public event EventHandler<Monitor> Selected;
        #endregion Events
        /// <summary>
        /// Only Close sets this flag, and the Closing handler cancels every close while it is
        /// false.
        /// </summary>
        private bool InAppCloseRequested { get; set; }
        private Monitor Monitor { get; set; }

        public DisplaySelectionWindow(Monitor monitor)
        {
            Monitor = monitor;
            InitializeComponent();

            Closing += DisplaySelectionWindow_Closing;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            WindowUtils.EnableInputPassThrough(new WindowInteropHelper(this).Handle);
            WindowUtils.MaximizeToMonitor(this, Monitor.ScreenBounds);
        }

        private void DisplaySelectionWindow_Closing(object sender, CancelEventArgs e)
        {
            if (!InAppCloseRequested)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// These methods hide the base ones with new, so calls made through a plain Window
        /// reference skip both the popup handling and the close flag.
        /// </summary>
        public new void Show()
        {
            base.Show();
            Popup.IsOpen = true;
        }
        public new void Hide()
        {
            Popup.IsOpen = false;
            base.Hide();
        }
        public new void Close()
        {
            InAppCloseRequested = true;
            base.Close();
        }

        public void ShowContent()
        {
            // Half opacity dims the monitor. Unlike Show and Hide, this pair leaves the window
            // itself shown.
            Opacity = 0.5;
            Popup.IsOpen = true;
        }

        public void HideContent()
        {
            Opacity = 0.0;
            Popup.IsOpen = false;
        }

        public void MoveToScreen(Monitor monitor)
        {
            // After a move, Selected reports this new monitor.
            Monitor = monitor;
            WindowUtils.MaximizeToMonitor(this, monitor.ScreenBounds);
        }

        private void Select_Click(object sender, RoutedEventArgs e)
        {
            Selected?.Invoke(this, Monitor);
        }
    }
    /// <summary>
    /// Describes one display by its index, a scale pair and its screen bounds. The second
    /// constructor copies a System.Drawing rectangle's numbers into a WPF Rect.
    /// </summary>
    public class Monitor
    {
        public int Index { get; set; }
        public Point Scale { get; set; }
        public Rect ScreenBounds { get; set; }

        public Monitor(int index, Point scale, Rect bounds)
        {
            Index = index;
            Scale = scale;
            ScreenBounds = bounds;
        }
        public Monitor(int index, Point scale, System.Drawing.Rectangle bounds)
        {
            Index = index;
            Scale = scale;
            ScreenBounds = new Rect(bounds.X, bounds.Y, bounds.Width, bounds.Height);
        }
    }
}

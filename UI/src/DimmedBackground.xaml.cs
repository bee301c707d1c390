/*
 * Shows a backdrop window that covers one monitor, binds to the shared state and lets mouse input
 * pass through to whatever lies beneath.
 */
using System;
using System.Windows;
using System.Windows.Interop;

namespace UI
{
    public partial class DimmedBackground : Window
    {
        private State StateRef {get;}
        private Monitor Monitor { get; }
        public DimmedBackground(State state, Monitor monitor)
        {
            StateRef = state;
            DataContext = StateRef;
            Monitor = monitor;
            InitializeComponent();
        }
        
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // This runs once the native window handle exists, because both helpers need it. The
            // window is then stretched to the monitor's screen bounds.
            WindowUtils.EnableInputPassThrough(new WindowInteropHelper(this).Handle);
            WindowUtils.MaximizeToMonitor(this, Monitor.ScreenBounds);
        }
        public void ShowContent()
        {
            // Only the Screen element's opacity changes, so showing or hiding never moves or
            // closes the window.
            Screen.Opacity = 1;
        }

        public void HideContent()
        {
            Screen.Opacity = 0.0;
        }
    }
}

using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Input;
using UI.Interfaces;

namespace UI
{
    public partial class VitalsWindow : Window
    {
        public string ProjectName { get; }
        public VitalsWindow(IProjectTheme theme)
        {
            ProjectName = theme.ProjectName;
            InitializeComponent();
            // The folder comes from the process's main module, not the working directory, so the
            // page is found however the app is launched.
            string exePath = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
            Browser.Url = new Uri("file:///" + exePath + "/Resources/Vitals/vitals.html");
            Closing += VitalsWindow_Closing;
            DpiChanged += VitalsWindow_DpiChanged;
        }

        /// <summary>
        /// Clearing the URL stops the embedded page before the window goes away.
        /// </summary>
        private void VitalsWindow_Closing(object sender, CancelEventArgs e) => Browser.Url = null;

        private void Close(object sender, ExecutedRoutedEventArgs e) => Close();
        private void Vitals_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) => DragMove();

        private void VitalsWindow_DpiChanged(object sender, DpiChangedEventArgs e)
        {
            // Marked handled so WPF doesn't rescale the window itself; the height nudge forces a
            // fresh layout at the new DPI.
            e.Handled = true;
            Height += 1;
            Height -= 1;
            // The script is only called once a page is loaded; before that the load handler sets
            // the scale instead.
            if (Browser.Document != null)
            {
                var dpiRelativeToStandard = e.NewDpi.DpiScaleX;
                Browser.Document.InvokeScript("updateScale", new object[] { dpiRelativeToStandard });
            }
        }

        /// <summary>
        /// Shows a network quality update: the round-trip time in milliseconds and the throughput
        /// in bytes per second. Updates that come before the page has loaded are dropped.
        /// </summary>
        public void UpdateQuality(double rtt, double throughput)
        {
            if (Browser.Document != null)
            {
                Browser.Document.InvokeScript("updateQuality", new object[] { rtt, throughput });
            }
        }

        private void Browser_DocumentCompleted(object sender, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs e)
        {
            var source = PresentationSource.FromVisual(this);
            if (source != null)
            {
                // M11 is the horizontal DPI scale, 1.0 at 96 DPI and 1.5 at 144 DPI.
                var dpiRelativeToStandard = source.CompositionTarget.TransformToDevice.M11;
                Browser.Document.InvokeScript("updateScale", new object[] { dpiRelativeToStandard });
            }
        }
    }
}

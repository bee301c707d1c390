/*
 * Shows a notice with one message and a close button whose label can be set, binding both to its
 * own properties, and can end the whole application when dismissed.
 */
using System.Windows;

namespace UI
{
    /// <summary>
    /// Interaction logic for AlertDialog.xaml
    /// </summary>
    public partial class AlertDialog : Window
    {
        public string Message { get; private set; }
        public string CloseLabel { get; private set; }
        protected bool ShutdownOnClose { get; private set; }
        public AlertDialog(string message, string close_label="Ok", bool shutdown_on_close=false)
        {
            Message = message;
            CloseLabel = close_label;
            ShutdownOnClose = shutdown_on_close;
            DataContext = this;
            InitializeComponent();
        }
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult needs the window to have been opened with ShowDialog, which
            // then returns true. Shutdown runs only after the window has closed, and only when the
            // constructor asked for it.
            DialogResult = true;
            Close();
            if(ShutdownOnClose)
            {
                Application.Current.Shutdown();
            }
        }
    }
}

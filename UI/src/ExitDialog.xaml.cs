/*
 * Asks whether to quit the named app and returns the choice as the dialog result: true for exit
 * and false for cancel.
 */
using System.Windows;

namespace UI
{
    /// <summary>
    /// Interaction logic for ExitDialog.xaml
    /// </summary>
    public partial class ExitDialog : Window
    {
        public string Message { get; set; }
        public ExitDialog(string appName)
        {
            // For example, an app name of Foo gives the message "Are you sure you want to exit
            // Foo?".
            Message = "Are you sure you want to exit "+appName+"?";
            DataContext = this;
            InitializeComponent();
        }
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}

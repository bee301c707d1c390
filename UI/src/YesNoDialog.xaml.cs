/*
 * Modal yes/no prompt whose bindings read Message from the window itself. Yes sets DialogResult to
 * true and No to false, and ShowDialog returns that value after Close.
 */
using System.Windows;

namespace UI
{
    public partial class YesNoDialog : Window
    {
        public string Message { get; private set; }

        public YesNoDialog(string message)
        {
            Message = message;
            DataContext = this;
            InitializeComponent();
        }

        private void Yes_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void No_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}

/*
 * Shows a notice window that exposes the theme as ThemeRef. Its hyperlink opens the link's address
 * through Explorer, and its button closes the window.
 */
using System.Diagnostics;
using System.Windows;
using UI.Interfaces;

namespace UI
{
    /// <summary>
    /// Interaction logic for NetProtocolAlert.xaml
    /// </summary>
    public partial class NetProtocolAlert : Window
    {
        public IProjectTheme ThemeRef { get; }
        public NetProtocolAlert(IProjectTheme theme)
        {
            ThemeRef = theme;
            InitializeComponent();
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("explorer.exe", (sender as System.Windows.Documents.Hyperlink).NavigateUri.AbsoluteUri);

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The window closes without setting a dialog result.
            Close();
        }
    }
}

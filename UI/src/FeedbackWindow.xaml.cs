/*
 * Shows a feedback window bound to the theme, its logo and support address. Its hyperlinks open
 * by passing their absolute address to Explorer.
 */
using System.Diagnostics;
using System.Windows;
using UI.Interfaces;

namespace UI
{
    /// <summary>
    /// Interaction logic for FeedbackWindow.xaml
    /// </summary>
    public partial class FeedbackWindow : Window
    {
        public FeedbackWindow(IProjectTheme theme)
        {
            DataContext = theme;
            InitializeComponent();
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            var uri = (sender as System.Windows.Documents.Hyperlink).NavigateUri;
            // Links without a target are ignored.
            if (uri != null)
            {
                Process.Start("explorer.exe", uri.AbsoluteUri);
            }
        }
    }
}

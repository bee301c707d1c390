/*
 * Shows a feedback window bound to the theme, which the alias above maps to ILogoTheme. Its
 * hyperlinks open by passing their absolute address to Explorer.
 */
using System.Diagnostics;
using System.Windows;
using IProjectTheme=UI.Interfaces.ILogoTheme;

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
                Process.Start("explorer.exe", $"{uri.AbsoluteUri}");
            }
        }
    }
}

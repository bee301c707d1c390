/*
 * Page announcing that a new version of the project is available, titled with the project name.
 * Install raises Resolved with true and Not now with false; nothing happens if no handler is
 * attached.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using UI.Interfaces;

namespace UI.UpdatesChecker
{
    public partial class AvailablePage : Page
    {
        public event EventHandler<bool> Resolved;

        public AvailablePage(IProjectTheme theme)
        {
            DataContext = new
            {
                Theme = theme,
                Title = "A new version of " + theme.ProjectName + " is available!",
            };
            InitializeComponent();
        }

        private void Install_Click(object sender, RoutedEventArgs e) => Resolved?.Invoke(this, true);
        private void NotNow_Click(object sender, RoutedEventArgs e) => Resolved?.Invoke(this, false);
    }
}

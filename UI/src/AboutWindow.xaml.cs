/*
 * Shows a draggable about window bound to the supplied theme, with an HTML view that loads an
 * about page from a Resources folder beside the running executable.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Input;
using UI.Interfaces;
using System.Diagnostics;
using System.Windows.Controls;

namespace UI
{
    public partial class AboutWindow : Window
    {
        private IProjectTheme ThemeRef{get;}
        public AboutWindow(IProjectTheme theme)
        {
            ThemeRef = theme;
            DataContext = ThemeRef;

            InitializeComponent();
            // The folder comes from the process's main module, not the working directory, so the
            // page is found however the app is launched.
            string exePath = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
            HTMLView.Source = new Uri("file:///"+exePath+"/Resources/About/about.html");
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
    }
}

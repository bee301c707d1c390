/*
 * A borderless window whose default template (Themes/Generic.xaml) fills it with a frame, the
 * View, into which the pages go, under a title bar with the app menu and a close button. The
 * title bar drags the window. AppMenu and View come from the template, so both are null until
 * OnApplyTemplate has run. Subclasses decide what closing and the menu's Exit do.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UI.Controls;

namespace UI
{
    public class TalvirioWindow : Window
    {
        /// <summary>
        /// The template reserves this height above the View, so a window sized for a page adds it
        /// to the page's height.
        /// </summary>
        public const double TitleBarHeight = 32;

        public AppMenu AppMenu { get; private set; }
        public Frame View { get; private set; }

        public event EventHandler<AppMenu.DesiredInteraction> WantsInteraction;

        private UIElement TitleBar { get; set; }

        static TalvirioWindow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TalvirioWindow), new FrameworkPropertyMetadata(typeof(TalvirioWindow)));
        }

        public TalvirioWindow()
        {
            CommandBindings.Add(new CommandBinding(SystemCommands.CloseWindowCommand, OnCloseClick));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // A template applied again replaces the parts, so the old ones are released first.
            if (AppMenu != null)
            {
                AppMenu.WantsInteraction -= AppMenu_WantsInteraction;
                AppMenu.WantsExit -= AppMenu_WantsExit;
            }
            if (TitleBar != null)
            {
                TitleBar.MouseLeftButtonDown -= TitleBar_MouseLeftButtonDown;
            }

            AppMenu = GetTemplateChild("PART_AppMenu") as AppMenu;
            View = GetTemplateChild("PART_View") as Frame;
            TitleBar = GetTemplateChild("PART_TitleBar") as UIElement;

            if (AppMenu != null)
            {
                AppMenu.WantsInteraction += AppMenu_WantsInteraction;
                AppMenu.WantsExit += AppMenu_WantsExit;
            }
            if (TitleBar != null)
            {
                TitleBar.MouseLeftButtonDown += TitleBar_MouseLeftButtonDown;
            }
        }

        /// <summary>
        /// Buttons in the title bar handle their own presses, so only presses on the bar itself
        /// start a drag.
        /// </summary>
        private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) => DragMove();

        private void AppMenu_WantsInteraction(object sender, AppMenu.DesiredInteraction e) => WantsInteraction?.Invoke(this, e);

        protected virtual void AppMenu_WantsExit(object sender, EventArgs e) => Close();

        protected virtual void OnCloseClick(object sender, ExecutedRoutedEventArgs e) => Close();
    }
}

/*
 * Makes a button open its own context menu directly below itself when clicked, like a drop-down. A
 * flag blocks a second open while the menu is showing, and a Closed handler that removes itself
 * clears the flag again.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace UI
{
    public class DropDownBehavior : Behavior<Button>
    {
        private bool IsContextMenuOpen { get; set; }

        private void OnClick(object sender, RoutedEventArgs e)
        {
            var ctrl = (sender as Button);
            if (ctrl is null) return;
            if (ctrl.ContextMenu is null) return;
            // Buttons without a context menu are ignored, and clicks while the menu is open do
            // nothing.
            if (IsContextMenuOpen) return;

            ctrl.ContextMenu.PlacementTarget = ctrl;
            ctrl.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            // This is added on every open and removed in OnClosed, so handlers never pile up over
            // repeated opens.
            ctrl.ContextMenu.Closed += OnClosed;
            ctrl.ContextMenu.IsOpen = true;
            IsContextMenuOpen = true;
        }
        private void OnClosed(object sender, RoutedEventArgs e)
        {
            var ctrl = (sender as ContextMenu);
            if (ctrl is null) return;

            ctrl.Closed -= OnClosed;
            IsContextMenuOpen = false;
        }
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Click += OnClick;
        }
        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.Click -= OnClick;
        }
    }
}

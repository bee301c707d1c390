/*
 * Turns any element into a drag handle that raises started, delta and completed events, much like
 * a Thumb. A left press records where the pointer is relative to the element's parent, captures
 * the mouse and adds move and release handlers. Each move reports the change since the previous
 * point, and the release, or a capture lost before it, removes capture and those handlers.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace UI
{
    public class ThumbBehavior : Behavior<FrameworkElement>
    {
        public event EventHandler DragStarted;
        public event DragDeltaEventHandler DragDelta;
        public event EventHandler DragCompleted;

        /// <summary>
        /// This is the pointer position in the parent's coordinates at the last press or move, and
        /// each delta is measured from it.
        /// </summary>
        private Point LastPosition { get; set; }

        private void OnMouseDown(object sender, MouseEventArgs e)
        {
            LastPosition = e.GetPosition(AssociatedObject.Parent as FrameworkElement);

            // Capture keeps move and release events coming to the element even after the pointer
            // leaves it.
            AssociatedObject.CaptureMouse();
            AssociatedObject.MouseMove += OnMouseMove;
            AssociatedObject.MouseLeftButtonUp += OnMouseUp;
            // Capture lost before the release, as to another window, ends the drag too.
            AssociatedObject.LostMouseCapture += OnMouseUp;

            DragStarted?.Invoke(this, EventArgs.Empty);
        }
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            var currentPosition = e.GetPosition(AssociatedObject.Parent as FrameworkElement);
            var delta = currentPosition - LastPosition;
            // For example, a previous point of (10,10) and a current point of (14,7) give a delta
            // of (4,-3). The current point then becomes the new base.
            LastPosition = currentPosition;

            DragDelta?.Invoke(this, new DragDeltaEventArgs(delta.X, delta.Y));
        }
        private void OnMouseUp(object sender, MouseEventArgs e)
        {
            AssociatedObject.LostMouseCapture -= OnMouseUp;
            AssociatedObject.ReleaseMouseCapture();
            AssociatedObject.MouseMove -= OnMouseMove;
            AssociatedObject.MouseLeftButtonUp -= OnMouseUp;

            DragCompleted?.Invoke(this, EventArgs.Empty);
        }
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.MouseLeftButtonDown += OnMouseDown;
        }
        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.MouseLeftButtonDown -= OnMouseDown;
        }
    }
}

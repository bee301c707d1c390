/*
 * Adorner that draws four square resize handles on the corners of an element and reports their
 * drags as events. The constructor first pins the element's Width and Height to its rendered size
 * when they are unset. It then builds one Thumb per corner, adds each to the adorner's own visual
 * collection and wires its drag events. ArrangeOverride centers each handle on a corner of the
 * element's desired size. Each handle's DragDelta is raised again with its corner attached, and
 * DragCompleted is raised again with empty args.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace UI
{
    public class SelectionAdorner : Adorner
    {
        /// <summary>
        /// The enum lists eight positions, but only the four corners get handles here.
        /// </summary>
        public enum DragHandler
        {
            TopLeft,
            TopCenter,
            TopRight,
            CenterRight,
            BottomRight,
            BottomCenter,
            BottomLeft,
            CenterLeft
        }

        private Thumb TopLeftHandle { get; }
        private Thumb TopRightHandle { get; }
        private Thumb BottomRightHandle { get; }
        private Thumb BottomLeftHandle { get; }
        /// <summary>
        /// Holds the thumbs so VisualChildrenCount and GetVisualChild can expose them to WPF layout
        /// and rendering.
        /// </summary>
        private VisualCollection VisualChildren { get; }
        private double ThumbHeight { get; } = 10;
        private double ThumbWidth { get; } = 10;

        public event EventHandler? DragCompleted;
        public event EventHandler<DragDeltaEventArgs>? DragDelta;

        public SelectionAdorner(UIElement adornedElement, Brush backgroundBrush, Brush borderBrush)
            : base(adornedElement)
        {
            VisualChildren = new VisualCollection(this);
            InitializeAdornedElementSize();

            TopLeftHandle = BuildThumb(Cursors.SizeNWSE, backgroundBrush, borderBrush);
            TopRightHandle = BuildThumb(Cursors.SizeNESW, backgroundBrush, borderBrush);
            BottomRightHandle = BuildThumb(Cursors.SizeNWSE, backgroundBrush, borderBrush);
            BottomLeftHandle = BuildThumb(Cursors.SizeNESW, backgroundBrush, borderBrush);
            SetupDragHandlers();
        }

        protected override int VisualChildrenCount => VisualChildren.Count;

        protected override Visual GetVisualChild(int index) => VisualChildren[index];

        protected override Size ArrangeOverride(Size finalSize)
        {
            void ArrangeHandle(Thumb thumb, double x, double y)
            {
                thumb.Arrange(new Rect(x, y, ThumbWidth, ThumbHeight));
            }

            double desiredWidth = AdornedElement.DesiredSize.Width;
            double desiredHeight = AdornedElement.DesiredSize.Height;

            // Half-thumb offsets put each handle's center on the corner: with 10-unit thumbs and a
            // 200 by 100 element, the top-left handle spans -5..5 and the bottom-right one starts
            // at (195, 95).
            double leftOff    = -ThumbWidth / 2;
            double rightOff   = desiredWidth - ThumbWidth / 2;
            double topOff     = -ThumbHeight / 2;
            double bottomOff  = desiredHeight - ThumbHeight / 2;

            ArrangeHandle(TopLeftHandle, leftOff, topOff);
            ArrangeHandle(TopRightHandle, rightOff, topOff);
            ArrangeHandle(BottomRightHandle, rightOff, bottomOff);
            ArrangeHandle(BottomLeftHandle, leftOff, bottomOff);

            return finalSize;
        }

        /// <summary>
        /// Replaces an auto (NaN) Width or Height with the current RenderSize so the element has
        /// explicit dimensions; an element that is not a FrameworkElement is left unchanged.
        /// </summary>
        private void InitializeAdornedElementSize()
        {
            if (!(AdornedElement is FrameworkElement fe))
            {
                return;
            }

            if (double.IsNaN(fe.Width))
            {
                fe.Width = fe.RenderSize.Width;
            }

            if (double.IsNaN(fe.Height))
            {
                fe.Height = fe.RenderSize.Height;
            }

            // We need to explicitly set the max width/height to the parent
            if (fe.Parent is FrameworkElement parent)
            {
                // If the parent has no limit set, this copies positive infinity, which means no
                // limit.
                fe.MaxWidth = parent.MaxWidth;
                fe.MaxHeight = parent.MaxHeight;
            }
        }

        /// <summary>
        /// Each thumb is a Grid with the given background holding a one-unit Border in the border
        /// brush; adding it to VisualChildren here is what makes it part of the adorner.
        /// </summary>
        private Thumb BuildThumb(Cursor cursor, Brush backgroundBrush, Brush borderBrush)
        {
            ControlTemplate template = new ControlTemplate(typeof(Thumb));
            FrameworkElementFactory factory = new FrameworkElementFactory(typeof(Grid));
            FrameworkElementFactory element = new FrameworkElementFactory(typeof(Border));
            factory.AppendChild(element);
            template.VisualTree = factory;

            factory.SetValue(Grid.WidthProperty, ThumbWidth);
            factory.SetValue(Grid.HeightProperty, ThumbWidth);
            factory.SetValue(Panel.BackgroundProperty, backgroundBrush);

            element.SetValue(Border.BorderThicknessProperty, new Thickness(1));
            element.SetValue(Border.BorderBrushProperty, borderBrush);
        
            Thumb thumb = new Thumb() { Template = template, Cursor = cursor, Opacity = 1 };
            VisualChildren.Add(thumb);
            return thumb;
        }

        private void SetupDragHandlers()
        {
            TopLeftHandle.DragDelta += TriggerDragDelta(DragHandler.TopLeft);
            TopRightHandle.DragDelta += TriggerDragDelta(DragHandler.TopRight);
            BottomRightHandle.DragDelta += TriggerDragDelta(DragHandler.BottomRight);
            BottomLeftHandle.DragDelta += TriggerDragDelta(DragHandler.BottomLeft);

            TopLeftHandle.DragCompleted += TriggerDragCompleted();
            TopRightHandle.DragCompleted += TriggerDragCompleted();
            BottomRightHandle.DragCompleted += TriggerDragCompleted();
            BottomLeftHandle.DragCompleted += TriggerDragCompleted();
        }

        /// <summary>
        /// Each call makes a new delegate that captures its corner, so one method serves all four
        /// handles; the sender passed on is the adorner, not the Thumb.
        /// </summary>
        private DragDeltaEventHandler TriggerDragDelta(DragHandler source)
            => (sender, e) => DragDelta?.Invoke(this, new DragDeltaEventArgs(e.HorizontalChange, e.VerticalChange, source));

        private DragCompletedEventHandler TriggerDragCompleted()
            => (sender, e) => DragCompleted?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// Carries one drag step's horizontal and vertical change together with the corner that
        /// produced it.
        /// </summary>
        public class DragDeltaEventArgs
        {
            public double DeltaX { get; }
            public double DeltaY { get; }
            public DragHandler Source { get; }

            public DragDeltaEventArgs(double deltaX, double deltaY, DragHandler source)
            {
                DeltaX = deltaX;
                DeltaY = deltaY;
                Source = source;
            }
        }
    }
}

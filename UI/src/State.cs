/*
 * Keeps a selection rectangle and derives four values from it: a border rectangle, a size label,
 * and a toolbar width and position. It announces those derived values through PropertyChanged
 * whenever Selection is set. The toolbar is kept within the current Monitor's bounds, so Monitor
 * must be set before ToolbarPosition is read. SelectionUpdated fires only when
 * NotifySelectionUpdate is called, while MonitorUpdated fires on every Monitor assignment.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace UI
{
    public class State : INotifyPropertyChanged
    {
        private Rect selection;
        private Monitor monitor;

        public Rect Selection 
        { 
            get => selection;
            // Grows the rectangle by AntsLineWidth on every side so the outline sits outside the
            // selection, for example (10,10,100x50) becomes (9,9,102x52); no PropertyChanged is
            // raised for Selection itself, and SelectionUpdated is not raised here.
            set
            {
                selection = value;
                Point topLeft = Selection.TopLeft;
                Point bottomRight = Selection.BottomRight;
                topLeft.Offset(-AntsLineWidth, -AntsLineWidth);
                bottomRight.Offset(AntsLineWidth, AntsLineWidth);
                VisualSelection = new Rect(topLeft, bottomRight);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("VisualSelection"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SelectionDimensions"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ToolbarWidth"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ToolbarPosition"));
            }
        }

        public Rect VisualSelection { get; private set; }

        public Monitor Monitor 
        { 
            get { return monitor; }
            set
            {
                monitor = value;
                MonitorUpdated?.Invoke(this, monitor); 
            }
        }

        public double ReferenceRatio { get; }

        public string SelectionDimensions
        {
            get
            {
                return String.Format("{0} x {1}", (int)Selection.Width, (int)Selection.Height);
            }
        }

        public int AntsLineWidth { get; } = 1;

        public double ToolbarWidth
        {
            get
            {
                // Clamps the selection width into the 400 to 700 range, so a 250-wide selection
                // gets a 400-wide toolbar and a 1000-wide one gets a 700-wide toolbar.
                return Math.Min(Math.Max(Selection.Width, ToolbarMinWidth), ToolbarMaxWidth);
            }
        }

        public double ToolbarHeight { get; } = 30;

        public double ToolbarMinWidth { get; } = 400;

        public double ToolbarMaxWidth { get; } = 700;

        public double ToolbarMargin { get; } = 12;

        public Point ToolbarPosition
        {
            get
            {
                double width = ToolbarWidth;
                // Negative when the toolbar is wider than the selection, which centres the toolbar
                // across the selection before the screen clamp.
                double horizontalMargin = (Selection.Width - width) / 2;
                double x = Math.Min(Math.Max(Selection.X + horizontalMargin, 0), Monitor.ScreenBounds.Width - width);
                double y = Selection.Y - ToolbarMargin - ToolbarHeight;

                // With no room above the selection, the toolbar moves inside it, below its top
                // edge: Selection.Y of 20 gives 20-12-30=-22, so y becomes 32.
                if (y < ToolbarMargin)
                {
                    y = Selection.Y + ToolbarMargin;
                }

                y = Math.Min(Math.Max(y, 0), Monitor.ScreenBounds.Height - ToolbarHeight);

                return new Point(x, y);
            }
        }

        public State(Size referenceSize)
        {
            ReferenceRatio = referenceSize.Width / referenceSize.Height;
        }

        public void Init(Rect initialSelection)
        {
            Selection = initialSelection;
        }

        public void NotifySelectionUpdate()
        {
            SelectionUpdated?.Invoke(this, selection);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<Rect> SelectionUpdated;
        public event EventHandler<Monitor> MonitorUpdated;
    }
}

/*
 * Runs a full-screen window on one monitor that is paired with a DimmedBackground window, which it
 * shows, hides and moves along with itself. Dragging the toolbar or the corner handles of a
 * SelectionAdorner rewrites State.Selection during the drag and calls NotifySelectionUpdate once
 * the drag completes. The zoom and full-screen buttons get native-pixel rectangles from
 * IStargateCalcs and convert them to WPF units before storing them. A close that neither Close nor
 * a confirmed exit dialog has flagged is cancelled, and the user is asked whether to shut the
 * application down.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using UI.Controls;
using UI.Interfaces;
using UI.Utils;

namespace UI
{
    public partial class StarGateWindow : Window
    {
        /// <summary>
        /// The constructor and MoveToScreen keep this in step with State.Monitor.
        /// </summary>
        public Monitor Monitor { get; private set; }

        public event EventHandler Hidden;
        public event EventHandler Restored;
        public event EventHandler<AppMenu.DesiredInteraction> WantsInteraction;
        public AppMenu AppMenu => AppMenuItem;


        private State StateRef { get; }
        private IStargateCalcs StargateCalcsRef { get;  }
        private ISettings SettingsRef { get; }
        private IStargateTheme ThemeRef { get; }


        /// <summary>
        /// Set before any close the app starts itself, so StarGateWindow_Closing lets that close
        /// through instead of cancelling it and asking again.
        /// </summary>
        private bool InAppCloseRequested { get; set; }
        /// <summary>
        /// Show can run many times, so this flag keeps the Closing handler attached only once.
        /// </summary>
        private bool ClosingHooked { get; set; }


        private DimmedBackground DimmedBackground { get; }

        public StarGateWindow(Monitor monitor, State state, IStargateCalcs stargateCalcs, ISettings settings, IStargateTheme theme)
        {
            StateRef = state;
            StateRef.Monitor = Monitor = monitor;
            StargateCalcsRef = stargateCalcs;
            SettingsRef = settings;
            ThemeRef = theme;
            // XAML bindings reach the state through the View path and the theme through the Theme
            // path.
            DataContext = new
            {
                View = StateRef,
                Theme = ThemeRef
            };
            DimmedBackground = new DimmedBackground(state, monitor);
            InitializeComponent();
            Loaded += StarGateWindow_Loaded;
            StateChanged += StarGateWindow_StateChanged;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // Runs once the native handle exists, which MaximizeToMonitor needs to move the
            // window.
            WindowUtils.MaximizeToMonitor(this, Monitor.ScreenBounds);
        }

        private void StarGateWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The adorner layer of SelectionArea is looked up on Loaded, when the visual tree is
            // in place. The adorner's drag events are routed into the selection handlers below.
            var layer = AdornerLayer.GetAdornerLayer(SelectionArea);
            var adorner = new SelectionAdorner(SelectionArea, ThemeRef.StargateBackgroundBrush, ThemeRef.StargateBorderBrush);
            adorner.DragDelta += Selection_DragDelta;
            adorner.DragCompleted += Selection_DragCompleted;
            layer.Add(adorner);
        }

        private void CanExecuteWindowBindings(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = true;

        private void Toolbar_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // Rect is a value type, so the copy is offset and assigned back; offsetting the
            // returned value alone would leave the stored selection unchanged.
            var rect = StateRef.Selection;
            rect.Offset(e.HorizontalChange, e.VerticalChange);
            StateRef.Selection = rect;
        }

        private void Toolbar_DragCompleted(object sender, EventArgs e) => StateRef.NotifySelectionUpdate();

        private void Selection_DragDelta(object sender, SelectionAdorner.DragDeltaEventArgs args)
        {
            // Only vertical movement counts: the horizontal offset is derived from it so the
            // selection keeps ReferenceRatio. For example, DeltaY 10 with ratio 1.5 gives a
            // horizontal offset of 15.
            var vertOffset = args.DeltaY;
            var horzOffset = args.DeltaY * StateRef.ReferenceRatio;

            if (vertOffset == 0) { return; }

            // Each case moves the dragged corner and rebuilds the rectangle from it and the fixed
            // opposite corner. The sign on the horizontal offset makes width grow or shrink with
            // height. For example, TopRight with DeltaY 10 and ratio 2 moves the corner 20 left
            // and 10 down, shrinking both sides.
            switch (args.Source)
            {
                case SelectionAdorner.DragHandler.TopLeft:
                    var tl = StateRef.Selection.TopLeft;
                    tl.Offset(horzOffset, vertOffset);
                    StateRef.Selection = new Rect(tl, StateRef.Selection.BottomRight);
                    break;
                case SelectionAdorner.DragHandler.TopRight:
                    var tr = StateRef.Selection.TopRight;
                    tr.Offset(-horzOffset, vertOffset);
                    StateRef.Selection = new Rect(tr, StateRef.Selection.BottomLeft);
                    break;
                case SelectionAdorner.DragHandler.BottomRight:
                    var br = StateRef.Selection.BottomRight;
                    br.Offset(horzOffset, vertOffset);
                    StateRef.Selection = new Rect(br, StateRef.Selection.TopLeft);
                    break;
                case SelectionAdorner.DragHandler.BottomLeft:
                    var bl = StateRef.Selection.BottomLeft;
                    bl.Offset(-horzOffset, vertOffset);
                    StateRef.Selection = new Rect(bl, StateRef.Selection.TopRight);
                    break;
            }
        }

        private void Selection_DragCompleted(object sender, EventArgs e) => StateRef.NotifySelectionUpdate();

        private void Minimize(object sender, ExecutedRoutedEventArgs e) => Minimize();
        private void Exit(object sender, ExecutedRoutedEventArgs e)
        {
            // With close-to-tray on, the window is only hidden and Hidden is raised; otherwise the
            // shutdown prompt appears.
            if (SettingsRef.CloseToSysTray) { Hide(); }
            else { AskShutdownApp(); }
        }

        private void AskShutdownApp()
        {
            // Both windows stay topmost only while the modal exit dialog is open, and are lowered
            // again afterwards.
            DimmedBackground.Topmost = Topmost = true;

            var dialog = new ExitDialog(ThemeRef.ProjectName) { Title = ThemeRef.ProjectName, Owner = this };
            var choice = dialog.ShowDialog();

            DimmedBackground.Topmost = Topmost = false;

            // A null or false dialog result both count as declining to exit.
            if (choice ?? false)
            {
                // Flagged before Shutdown, so the Closing handler does not cancel the close that
                // shutdown causes.
                InAppCloseRequested = true;
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Because this hides Window.Show with new, the background handling runs only when called
        /// through a StarGateWindow reference.
        /// </summary>
        public new void Show()
        {
            if (!DimmedBackground.IsVisible)
            {
                DimmedBackground.Show();
            }
            base.Show();

            if (!ClosingHooked)
            {
                Closing += StarGateWindow_Closing;
                ClosingHooked = true;
            }
        }

        /// <summary>
        /// Visibility is toggled through Opacity, so the window itself stays shown.
        /// </summary>
        public void ShowContent()
        {
            DimmedBackground.ShowContent();
            Opacity = 1;
        }
        public void HideContent()
        {
            DimmedBackground.HideContent();
            Opacity = 0;
        }

        public void MoveToScreen(Monitor monitor)
        {
            // The background is moved before this window, and the monitor is recorded last.
            WindowUtils.MaximizeToMonitor(DimmedBackground, monitor.ScreenBounds);
            WindowUtils.MaximizeToMonitor(this, monitor.ScreenBounds);
            StateRef.Monitor = Monitor = monitor;
        }

        public void Minimize()
        {
            DimmedBackground.Hide();
            // Minimizes without taking focus from whatever window is active.
            this.MinimizeWithoutActivating();
            Hidden?.Invoke(this, EventArgs.Empty);
        }

        public void Maximize()
        {
            SystemCommands.MaximizeWindow(this);
            // Briefly topmost so Activate brings the window to the front, then it drops back to
            // normal z-order.
            Topmost = true;
            Activate();
            Topmost = false;
        }

        public new void Hide()
        {
            DimmedBackground.Hide();
            base.Hide();
            Hidden?.Invoke(this, EventArgs.Empty);
        }

        public new void Close()
        {
            // Flagged first so StarGateWindow_Closing lets this close proceed.
            InAppCloseRequested = true;
            DimmedBackground.Close();
            base.Close();
        }

        private void StarGateWindow_StateChanged(object sender, EventArgs e)
        {
            // Only minimized and maximized are handled; a change to Normal does nothing here.
            switch (WindowState)
            {
                case WindowState.Minimized:
                    if (DimmedBackground.IsVisible)
                    {
                        DimmedBackground.Hide();
                    }
                    Hidden?.Invoke(this, EventArgs.Empty);
                    return;
                case WindowState.Maximized:
                    if (!DimmedBackground.IsVisible)
                    {
                        DimmedBackground.Show();
                    }
                    Restored?.Invoke(this, EventArgs.Empty);
                    return;
            }
        }

        private void StarGateWindow_Closing(object sender, CancelEventArgs e)
        {
            if (!InAppCloseRequested)
            {
                // A close not started by the app, such as one from the system menu, is cancelled
                // and replaced by the shutdown prompt.
                e.Cancel = true;
                AskShutdownApp();
            }
        }

        private void Zoom100_Click(object sender, RoutedEventArgs e) => ResetSelection(1.0f);
        private void Zoom200_Click(object sender, RoutedEventArgs e) => ResetSelection(2.0f);
        private void FullScreen_Click(object sender, RoutedEventArgs e)
        {
            var nativeRectangle = StargateCalcsRef.FullscreenRect(Monitor.ScreenBounds.Size);
            // The calculated rectangle is in native pixels and is converted to this window's WPF
            // units before it becomes the selection.
            StateRef.Selection = RectUtils.ToWPFUnits(nativeRectangle, this);
            StateRef.NotifySelectionUpdate();
        }
        /// <summary>
        /// Called with 1.0 or 2.0 by the zoom buttons; the window's monitor size and scale go into
        /// the calculation.
        /// </summary>
        private void ResetSelection(float zoom)
        {
            var nativeRectangle = StargateCalcsRef.ZoomedClientRect(Monitor.ScreenBounds.Size, Monitor.Scale, zoom);
            StateRef.Selection = RectUtils.ToWPFUnits(nativeRectangle, this);
            StateRef.NotifySelectionUpdate();
        }

        /// <summary>
        /// Forwards the menu's request with its original sender.
        /// </summary>
        private void AppMenu_WantsInteraction(object sender, AppMenu.DesiredInteraction e) => WantsInteraction?.Invoke(sender, e);

        private void AppMenu_WantsExit(object sender, EventArgs e) => AskShutdownApp();

    }
}

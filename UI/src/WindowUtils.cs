/*
 * Win32 helpers for WPF windows, calling user32 on handles from WindowInteropHelper. They add the
 * transparent and tool-window extended styles to a window while keeping its existing ones, and
 * minimize a window without activating it. They also maximize a window on a chosen monitor by
 * placing it in Normal state as a small rectangle centred in that monitor's bounds, then setting
 * Maximized so it fills that monitor.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Runtime.InteropServices;

namespace UI
{
    public static class WindowUtils
    {
        const int GWL_EXSTYLE = -20;

        const int WS_EX_TRANSPARENT = 0x20;
        const int WS_EX_TOOLWINDOW = 0x80;

        const int SW_SHOWMINNOACTIVE = 7;

        [DllImport("user32.dll")]
        static extern int GetWindowLong(IntPtr hwnd, int index);

        [DllImport("user32.dll")]
        static extern int SetWindowLong(IntPtr hwnd, int index, int newStyle);

        [DllImport("user32.dll")]
        static extern bool ShowWindow(IntPtr hwnd, int opts);

        [DllImport("user32.dll", SetLastError = true)]
        static extern bool MoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight, bool bRepaint);

        public static void EnableInputPassThrough(IntPtr hwnd)
        {
            var style = GetWindowLong(hwnd, GWL_EXSTYLE);
            // The OR keeps every extended style already set and adds the two new ones.
            SetWindowLong(hwnd, GWL_EXSTYLE, style | WS_EX_TRANSPARENT | WS_EX_TOOLWINDOW);
        }

        public static void MinimizeWithoutActivating(this Window window) => ShowWindow(new WindowInteropHelper(window).Handle, SW_SHOWMINNOACTIVE);


        // Maximized window driven by state sucks and is unflexible. Explicitly move and resize is easier:
        public static void MaximizeToMonitor(this Window window, Rect nativeResBounds)
        {
            var hwnd = new WindowInteropHelper(window).Handle;

            // MoveWindow has to place the restored window, so the window leaves Maximized first.
            window.WindowState = WindowState.Normal;

            var width = 200;
            var height = 100;

            // For bounds at left 0 and 1920 wide, centerX is (1920 - 200) / 2 = 860; with height
            // 1080, centerY is (1080 - 100) / 2 = 490.
            var centerX = nativeResBounds.Left + (nativeResBounds.Width - width) / 2;
            var centerY = nativeResBounds.Top + (nativeResBounds.Height - height) / 2;
            MoveWindow(hwnd, (int)centerX, (int)centerY, width, height, false);

            window.WindowState = WindowState.Maximized;
        }
    }
}

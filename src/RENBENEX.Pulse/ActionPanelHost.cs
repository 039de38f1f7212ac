/*
 * Keeps at most one reminder window alive, reusing it across calls and creating a new one only
 * after the previous one has closed. Each call fills it with the tier and day count, shows or
 * restores it, and places it at the bottom-right of the work area. It then raises the window with
 * WPF activation plus Win32 ShowWindow and SetForegroundWindow.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using RENBENEX.Pulse.Models;
using RENBENEX.Pulse.Windows;

namespace RENBENEX.Pulse;

public static class ActionPanelHost
{
    private static ReminderWindow? _window;

    [DllImport("user32.dll")]
    private static extern bool SetForegroundWindow(IntPtr hWnd);

    [DllImport("user32.dll")]
    private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

    public static void ShowOrActivate(AlertTier tier, int days)
    {
        if (_window == null)
        {
            _window = new ReminderWindow();
            // Clearing the field on close makes the next call build a fresh window instead of
            // reusing a closed one.
            _window.Closed += (_, __) => _window = null;
        }

        _window.SetContent(tier, days);

        if (!_window.IsVisible)
            _window.Show();

        if (_window.WindowState == WindowState.Minimized)
            _window.WindowState = WindowState.Normal;

        PositionNearTray(_window);

        _window.Topmost = true;
        _window.Activate();
        _window.Focus();

        // Force foreground on Windows (esp. when Topmost is finicky)
        ForceForeground(_window);

        // Re-assert Topmost after activation (some shells reorder after activate)
        _window.Topmost = false;
        _window.Topmost = true;
    }

    private static void PositionNearTray(Window w)
    {
        // Try to position bottom-right near typical tray location
        var wa = SystemParameters.WorkArea;

        // A stable default: bottom-right, 12px margin
        w.WindowStartupLocation = WindowStartupLocation.Manual;
        // Uses the window's set Width and Height, so with a work area right edge of 1920 and a
        // width of 360, Left becomes 1920 - 360 - 12 = 1548.
        w.Left = wa.Right - w.Width - 12;
        w.Top = wa.Bottom - w.Height - 12;
    }

    private static void ForceForeground(Window w)
    {
        var h = new WindowInteropHelper(w).Handle;
        // If the window has no native handle, the Win32 calls are skipped and only the WPF
        // activation above applies.
        if (h == IntPtr.Zero) return;

        const int SW_SHOW = 5;
        ShowWindow(h, SW_SHOW);
        SetForegroundWindow(h);
    }
}

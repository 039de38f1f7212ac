/*
 * Shows uptime reminders as a toast. It picks a bilingual message by alert tier, works out from
 * the configured reminder interval how long the toast stays open, and shows it on the UI thread
 * through one reused ToastWindow.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using RENBENEX.Pulse.Models;

namespace RENBENEX.Pulse.Services;

public sealed class WpfToastNotificationService : INotificationService
{
    private readonly TrayIconService _tray;
    private ToastWindow? _toast;
    private readonly IConfigProvider _configProvider;

    public WpfToastNotificationService(TrayIconService tray, IConfigProvider configProvider)
    {
        _tray = tray;
        _configProvider = configProvider;
    }

    public void ShowReminder(AlertTier tier, int days)
    {
        string msg = tier switch
        {
            AlertTier.Tier1Warning => $"Your PC has been running for {days} days, please restart.\n\n" + $"Tu pc lleva encendido {days} días, por favor reinícialo.",
            AlertTier.Tier2StrongWarning => $"Your PC has been running for {days} days. Please restart today.\n\n" + $"Tu PC lleva encendido {days} días. Por favor reinícialo hoy.",
            _ => $"Uptime: {days} days.\n\nTiempo sin reiniciar: {days} días."
        };

        var config = _configProvider.GetConfig();
        
        // Calculate duration: interval in ms, minus 10 seconds to close before next tick drops in
        int timeout = (int)Math.Clamp((config.NotificationIntervalMinutes * 60L * 1000) - 10000, 1000, int.MaxValue);

        // Invoke blocks until the UI thread has run this, because WPF windows can only be created
        // and used there.
        Application.Current.Dispatcher.Invoke(() =>
        {
            if (_toast == null)
            {
                _toast = new ToastWindow();
            }
            _toast.SizeToContent = SizeToContent.Height;
            _toast.ShowToast("RENBENEX Pulse", msg, timeoutMs: timeout, onClick: null, tier: tier, days: days);
        });
    }
}

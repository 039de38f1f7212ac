/*
 * Polls every ten seconds on the WPF dispatcher, turns whole days of uptime into an alert tier
 * from the current configuration, and sends the result to the tray icon. When the tier is above
 * None it also shows a reminder. The time of the last reminder limits reminders to one per
 * configured interval and also drives the countdown in the tray text.
 */
using System.Windows.Threading;

namespace RENBENEX.Pulse.Services;

public class ReminderScheduler
{
    private readonly IUptimeService          _uptimeService;
    private readonly TrayIconService         _trayIcon;
    private readonly IConfigProvider         _configProvider;
    private readonly DispatcherTimer         _timer;
    private readonly INotificationService    _notifications;

    /// <summary>
    /// MinValue means no reminder has been shown yet, so both the throttle and the countdown treat
    /// one as due now.
    /// </summary>
    private DateTime _lastReminderTime = DateTime.MinValue;

    public ReminderScheduler(
        IUptimeService uptimeService,
        TrayIconService trayIcon,
        IConfigProvider configProvider,
        INotificationService notifications)
    {
        _uptimeService = uptimeService;
        _trayIcon = trayIcon;
        _configProvider = configProvider;
        _notifications = notifications;

        _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(10) };
        _timer.Tick += Timer_Tick;
    }

    public void Start()
    {
        _timer.Start();
        // Runs one check right away so the tray status doesn't wait ten seconds for the first
        // tick.
        Timer_Tick(this, EventArgs.Empty);
    }

    public void Stop()
    {
        _timer.Stop();
    }

    private Models.AlertTier CalculateTier(int days, Models.PulseConfig cfg)
    {
        // Tier2 is tested first so it wins when both thresholds are met; with the defaults 0 and
        // 10, day 3 gives Tier1 and day 12 gives Tier2.
        if (days >= cfg.Tier2Days) return Models.AlertTier.Tier2StrongWarning;
        if (days >= cfg.Tier1Days) return Models.AlertTier.Tier1Warning;
        return Models.AlertTier.None;
    }

    private TimeSpan NextReminderTime(Models.PulseConfig cfg)
    {
        if (_lastReminderTime == DateTime.MinValue) return TimeSpan.Zero;

        var remaining = _lastReminderTime.AddMinutes(cfg.NotificationIntervalMinutes) - DateTime.Now;
        if (remaining < TimeSpan.Zero) remaining = TimeSpan.Zero;

        return remaining;
    }

    private void Timer_Tick(object? sender, EventArgs e)
    {
        var uptime = _uptimeService.GetUptime();
        var days = (int)Math.Floor(uptime.TotalDays);
        var cfg = _configProvider.GetConfig();
        var tier = CalculateTier(days, cfg);
        TimeSpan? next = null;

        if (tier != Models.AlertTier.None)
        {
            // This is computed before MaybeShowReminder runs, so on a tick that shows a reminder
            // the tray text still reflects the previous schedule.
            next = NextReminderTime(cfg);
            MaybeShowReminder(tier, days, cfg);
        }

        _trayIcon.UpdateStatus(tier, days, next);
    }

    private void MaybeShowReminder(Models.AlertTier tier, int days, Models.PulseConfig cfg)
    {
        var now = DateTime.Now;
        if (_lastReminderTime != DateTime.MinValue)
        {
            var elapsed = (now - _lastReminderTime).TotalMinutes;
            // Example: interval 60, last shown at 10:00, a tick at 10:59:50 gives 59.8 minutes and
            // returns; the tick at 11:00 shows the reminder.
            if (elapsed < cfg.NotificationIntervalMinutes) return;
        }

        _lastReminderTime = now;
        _notifications.ShowReminder(tier, days);
    }
}

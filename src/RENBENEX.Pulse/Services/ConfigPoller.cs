/*
 * Reloads settings on a schedule: a dispatcher timer, stopped until Start, calls the provider's
 * Refresh every six hours until Stop.
 */
using System;
using System.Windows.Threading;

namespace RENBENEX.Pulse.Services;

public class ConfigPoller
{
    private readonly IConfigProvider _configProvider;
    private readonly ReminderScheduler _scheduler;
    private readonly DispatcherTimer _timer;

    public ConfigPoller(IConfigProvider configProvider, ReminderScheduler scheduler)
    {
        _configProvider = configProvider;
        _scheduler = scheduler;

        // Tick runs on the dispatcher of the thread that built this, and the first refresh comes a
        // full interval after Start, not at once.
        _timer = new DispatcherTimer
        {
            // Poll every 6 hours
            Interval = TimeSpan.FromHours(6)
        };
        _timer.Tick += Timer_Tick;
    }

    public void Start()
    {
        _timer.Start();
    }

    public void Stop()
    {
        _timer.Stop();
    }

    private void Timer_Tick(object? sender, EventArgs e)
    {
        _configProvider.Refresh();
    }
}

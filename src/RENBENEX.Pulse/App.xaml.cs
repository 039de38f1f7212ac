/*
 * Starts the app: with --identity-dump it prints identity data and quits; otherwise it wires the
 * tray, toasts and reminder scheduler to one shared config and starts polling it.
 */
using System.Windows;
using RENBENEX.Pulse.Services;

namespace RENBENEX.Pulse;

public partial class App : Application
{
    private TrayIconService? _tray;

    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);

        if (e.Args.Contains("--identity-dump"))
        {
            IdentityDump.DumpToConsole();
            Shutdown();
            return;
        }

        _tray = new TrayIconService();
        _tray.Initialise();
        // Tier and days are read from the tray when the event fires, not when the handler is
        // attached.
        _tray.ActionPanelRequested += (_, _) => ActionPanelHost.ShowOrActivate(_tray.CurrentTier, _tray.CurrentDays);

        var config = new MockConfigProvider();
        var notifications = new WpfToastNotificationService(_tray, config);
        var scheduler = new ReminderScheduler(new UptimeService(), _tray, config, notifications);
        scheduler.Start();
        new ConfigPoller(config, scheduler).Start();
    }

    protected override void OnExit(ExitEventArgs e)
    {
        // The null check covers the dump path, which exits before the tray exists.
        _tray?.Dispose();
        base.OnExit(e);
    }
}

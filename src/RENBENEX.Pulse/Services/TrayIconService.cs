/*
 * Owns the Windows Forms notification-area icon. It swaps between two embedded icons, keeps a
 * short status tooltip, raises ActionPanelRequested on a left click or on request, and offers
 * About and Exit menu items. Initialise must run first; before that, UpdateStatus only records
 * tier and days, and SetSystemTrayX does nothing. The scheduler feeds it through UpdateStatus,
 * which shows the X icon only for Tier2StrongWarning. Exit is allowed only when the current token
 * carries the built-in Administrators SID, either as a group or as a deny-only claim.
 */
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Windows.Forms;

namespace RENBENEX.Pulse.Services;

public class TrayIconService : IDisposable
{
    private const string NormalIconResource = "RENBENEX.Pulse.Assets.TrayIcon.ico";
    private const string XIconResource = "RENBENEX.Pulse.Assets.TrayIconX.ico";

    private NotifyIcon?         _notifyIcon;
    private Models.AlertTier  _currentTier = Models.AlertTier.None;
    private int               _currentDays;
    private Icon? _iconNormal;
    private Icon? _iconX;
    private bool _xBadgeOn;

    public event EventHandler? ActionPanelRequested;
    public Models.AlertTier CurrentTier => _currentTier;
    public int CurrentDays => _currentDays;

    public void Initialise()
    {
        // A second call returns early, so only one icon and one menu are created.
        if (_notifyIcon is not null) return;

        // Loading throws InvalidOperationException if either resource is missing, before any icon
        // is shown.
        _iconNormal ??= LoadTrayIconFromEmbeddedResource(NormalIconResource);
        _iconX ??= LoadTrayIconFromEmbeddedResource(XIconResource);

        _notifyIcon = new NotifyIcon
        {
            Visible = true,
            Icon = _iconNormal,
            Text = "RENBENEX Pulse"
        };

        _notifyIcon.MouseClick += (_, e) =>
        {
            if (e.Button == MouseButtons.Left)
            {
                ActionPanelRequested?.Invoke(this, EventArgs.Empty);
            }
        };

        var menu = new ContextMenuStrip();
        var aboutItem = new ToolStripMenuItem("About RENBENEX Pulse");
        aboutItem.Click += (_, _) => MessageBox.Show(
            "RENBENEX Pulse\r\n\r\nInternal tool to remind you to reboot your PC periodically.",
            "RENBENEX Pulse",
            MessageBoxButtons.OK,
            MessageBoxIcon.Information);
        menu.Items.Add(aboutItem);

        var exitItem = new ToolStripMenuItem("Exit RENBENEX Pulse");
        // The enabled state is decided once here; the click handler checks again before shutting
        // down.
        exitItem.Enabled = CanUserStop();
        exitItem.Click += (_, _) =>
        {
            if (!CanUserStop())
            {
                MessageBox.Show(
                    "Not authorized.",
                    "RENBENEX Pulse",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }

            // Shutdown goes through the WPF application's dispatcher, so it runs on that
            // dispatcher's thread.
            System.Windows.Application.Current.Dispatcher.Invoke(() => System.Windows.Application.Current.Shutdown());
        };
        menu.Items.Add(exitItem);

        _notifyIcon.ContextMenuStrip = menu;
    }

    public void RequestActionPanel()
    {
        ActionPanelRequested?.Invoke(this, EventArgs.Empty);
    }

    public void UpdateStatus(Models.AlertTier tier, int uptimeDays, TimeSpan? nextReminder)
    {
        _currentTier = tier;
        _currentDays = uptimeDays;

        // Tier and days are stored even before Initialise, so CurrentTier and CurrentDays stay
        // current.
        if (_notifyIcon is null) return;

        SetSystemTrayX(tier == Models.AlertTier.Tier2StrongWarning);

        var tierLabel = tier switch
        {
            Models.AlertTier.None => "OK",
            Models.AlertTier.Tier1Warning => "Warn",
            Models.AlertTier.Tier2StrongWarning => "Strong",
            _ => "?"
        };

        // The value is rounded up, so 59.2 minutes left shows as 60m and any positive fraction
        // shows at least 1m.
        int? nextMinRaw = nextReminder.HasValue
            ? (int)Math.Ceiling(nextReminder.Value.TotalMinutes)
            : null;

        var line = nextMinRaw is { } nm
            ? $"RENBENEX Pulse: {tierLabel} ({uptimeDays}d) next {nm}m"
            : $"RENBENEX Pulse: {tierLabel} ({uptimeDays}d)";
        _notifyIcon.Text = TruncateNotifyIconText(line);
    }

    public void SetSystemTrayX(bool enabled)
    {
        if (_notifyIcon is null) return;
        // Skips reassigning the icon when the state is unchanged, which is the common case on
        // repeated ticks.
        if (_xBadgeOn == enabled) return;

        _xBadgeOn = enabled;
        _iconNormal ??= LoadTrayIconFromEmbeddedResource(NormalIconResource);
        _iconX ??= LoadTrayIconFromEmbeddedResource(XIconResource);
        _notifyIcon.Icon = enabled ? _iconX : _iconNormal;
    }

    public void Dispose()
    {
        if (_notifyIcon is not null)
        {
            _notifyIcon.Visible = false;
            _notifyIcon.Dispose();
            _notifyIcon = null;
        }

        // Icons are disposed after the NotifyIcon that displays them; nulling the fields lets
        // Initialise load them again.
        _iconX?.Dispose();
        _iconX = null;
        _iconNormal?.Dispose();
        _iconNormal = null;
    }

    private static string TruncateNotifyIconText(string text)
    {
        // Empty input falls back to the product name, and longer text is cut to 63 characters; for
        // example, a 70-character line keeps its first 63.
        if (string.IsNullOrEmpty(text)) return "RENBENEX Pulse";
        return text.Length > 63 ? text[..63] : text;
    }

    private static Icon LoadTrayIconFromEmbeddedResource(string resourceName)
    {
        var assembly = typeof(TrayIconService).Assembly;
        using var stream = assembly.GetManifestResourceStream(resourceName);
        if (stream is null)
        {
            // The message lists every embedded resource name to help match the constant.
            var available = string.Join(", ", assembly.GetManifestResourceNames());
            throw new InvalidOperationException(
                $"Tray icon resource not found: {resourceName}\r\n" +
                $"Available: {available}");
        }

        using var icon = new Icon(stream);
        // The stream and the loaded icon are disposed on return, so a clone is handed back
        // instead.
        return (Icon)icon.Clone();
    }

    private static bool CanUserStop()
    {
        try
        {
            using var identity = WindowsIdentity.GetCurrent();
            if (identity is null) return false;

            var adminSid = new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null);

            var groups = identity.Groups;
            if (groups is not null && groups.Contains(adminSid))
            {
                return true;
            }

            // A claim whose type ends in /denyonlysid and whose value equals the Administrators
            // SID also counts as permission.
            foreach (var c in identity.Claims)
            {
                if (!c.Type.EndsWith("/denyonlysid", StringComparison.OrdinalIgnoreCase))
                    continue;

                if (string.Equals(c.Value, adminSid.Value, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }
        catch
        {
            // Any failure reading the identity denies exit.
            return false;
        }
    }
}

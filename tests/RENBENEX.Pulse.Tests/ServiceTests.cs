/*
 * Tests for UptimeService, IdentityDump and the embedded tray icons, written for a run with no
 * event log and no Windows identity available.
 */
using RENBENEX.Pulse.Services;

namespace RENBENEX.Pulse.Tests;

public class ServiceTests
{
    [Fact]
    public void Uptime_falls_back_on_time_since_boot_without_the_event_log()
    {
        var before = Environment.TickCount64;
        var uptime = new UptimeService().GetUptime();

        Assert.True(uptime > TimeSpan.Zero);
        // TickCount64 counts milliseconds since boot, so the fallback uptime must lie between the
        // readings taken before and after the call.
        Assert.InRange(uptime.TotalMilliseconds, before, Environment.TickCount64);
    }

    [Fact]
    public void Identity_dump_names_process_and_user_and_reports_a_missing_windows_identity()
    {
        var dump = IdentityDump.GetDump();

        Assert.Contains($"PID: {Environment.ProcessId}", dump);
        Assert.Contains($"UserName: {Environment.UserName}", dump);
        // Line endings are normalised to "\n" so the multi-line match holds whatever line
        // separator the dump uses.
        Assert.Contains("== WindowsIdentity ==\n(failed) PlatformNotSupportedException", dump.ReplaceLineEndings("\n"));
    }

    [Fact]
    public void Tray_icons_are_embedded_as_ico_files()
    {
        var assembly = typeof(TrayIconService).Assembly;
        foreach (var name in new[] { "RENBENEX.Pulse.Assets.TrayIcon.ico", "RENBENEX.Pulse.Assets.TrayIconX.ico" })
        {
            using var stream = assembly.GetManifestResourceStream(name);
            Assert.NotNull(stream);
            var header = new byte[4];
            stream.ReadExactly(header);
            // An .ico file starts with a reserved zero word and then type 1 as a little-endian
            // word.
            Assert.Equal(new byte[] { 0, 0, 1, 0 }, header);
        }
    }
}

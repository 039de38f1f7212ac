/*
 * Tests that PulseConfig reads the PulseConfig:-prefixed app settings from the test executable's
 * config file and falls back on defaults when a value is missing or does not parse. They also
 * check that MockConfigProvider keeps its first reading until Refresh is called. WriteAppSettings
 * rewrites the file on disk, and each test then calls ConfigurationManager.RefreshSection so that
 * the cached appSettings section is read again.
 */
using System.Configuration;
using RENBENEX.Pulse.Models;
using RENBENEX.Pulse.Services;

namespace RENBENEX.Pulse.Tests;

public class ConfigTests
{
    private static void WriteAppSettings(string? tier1, string? tier2, string? interval)
    {
        var file = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
        var settings = file.AppSettings.Settings;
        foreach (var (key, value) in new[] { ("Tier1Days", tier1), ("Tier2Days", tier2), ("NotificationIntervalMinutes", interval) })
        {
            // Removing the key first keeps repeated runs from adding a duplicate key, and a null
            // value leaves the key absent so the default is used.
            settings.Remove($"PulseConfig:{key}");
            if (value is not null) settings.Add($"PulseConfig:{key}", value);
        }
        file.Save(ConfigurationSaveMode.Modified);
    }

    [Fact]
    public void PulseConfig_reads_app_settings_and_falls_back_on_defaults()
    {
        WriteAppSettings("3", "7", "15");
        ConfigurationManager.RefreshSection("appSettings");
        var read = new PulseConfig();
        Assert.Equal((3, 7, 15), (read.Tier1Days, read.Tier2Days, read.NotificationIntervalMinutes));

        // "seven" does not parse and the interval key is removed, so the test expects the defaults
        // 10 and 60 while Tier1Days stays 3.
        WriteAppSettings("3", "seven", null);
        ConfigurationManager.RefreshSection("appSettings");
        var fallback = new PulseConfig();
        Assert.Equal((3, 10, 60), (fallback.Tier1Days, fallback.Tier2Days, fallback.NotificationIntervalMinutes));
    }

    [Fact]
    public void Refresh_picks_up_changed_settings()
    {
        WriteAppSettings("1", "5", "30");
        ConfigurationManager.RefreshSection("appSettings");
        var provider = new MockConfigProvider();

        // This write is not followed by RefreshSection, and GetConfig still reports 1 until
        // Refresh is called.
        WriteAppSettings("2", "6", "45");
        Assert.Equal(1, provider.GetConfig().Tier1Days);

        provider.Refresh();
        var config = provider.GetConfig();
        Assert.Equal((2, 6, 45), (config.Tier1Days, config.Tier2Days, config.NotificationIntervalMinutes));
    }
}

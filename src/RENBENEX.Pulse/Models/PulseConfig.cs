/*
 * Reads three integer settings from appSettings once, at construction, and uses a default when a
 * key is missing or unparsable, or when reading fails.
 */
using System.Configuration;

namespace RENBENEX.Pulse.Models;

public class PulseConfig
{
    public int Tier1Days { get; set; }
    public int Tier2Days { get; set; }
    public int NotificationIntervalMinutes { get; set; }

    public PulseConfig()
    {
        Tier1Days = ReadInt("PulseConfig:Tier1Days", 0);
        Tier2Days = ReadInt("PulseConfig:Tier2Days", 10);
        NotificationIntervalMinutes = ReadInt("PulseConfig:NotificationIntervalMinutes", 60);
    }

    private static int ReadInt(string key, int fallback)
    {
        // Any exception while reading settings yields the fallback, so the constructor never fails
        // here.
        try
        {
            return int.TryParse(ConfigurationManager.AppSettings[key], out var val) ? val : fallback;
        }
        catch
        {
            return fallback;
        }
    }
}

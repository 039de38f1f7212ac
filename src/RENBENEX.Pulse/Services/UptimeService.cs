/*
 * Measures the time since the newest System event log entry that matches one of four event ID and
 * source pairs, scanning from the end of the log. If none matches or reading the log fails, it
 * falls back to the milliseconds since system start from Environment.TickCount64.
 */
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;

namespace RENBENEX.Pulse.Services;

public class UptimeService : IUptimeService
{
    public TimeSpan GetUptime()
    {
        var lastStart = TryGetLastStartOrResumeTime();
        if (lastStart.HasValue)
        {
            var elapsed = DateTime.Now - lastStart.Value;
            // Clamped so that an entry time ahead of the local clock never yields negative uptime.
            return elapsed < TimeSpan.Zero ? TimeSpan.Zero : elapsed;
        }

        return TimeSpan.FromMilliseconds(Environment.TickCount64);
    }

    private static DateTime? TryGetLastStartOrResumeTime()
    {
        try
        {
            using (EventLog log = new EventLog("System"))
            {
                // Walking backward from the last index returns the most recent match; an empty log
                // skips the loop and yields null.
                for (int i = log.Entries.Count - 1; i >= 0; i--)
                {
                    EventLogEntry entry = log.Entries[i];
                    int id = entry.EventID;
                    string source = entry.Source;

                    if (id == 12 &&
                        source.Equals("Microsoft-Windows-Kernel-General", StringComparison.OrdinalIgnoreCase))
                    {
                        return entry.TimeGenerated;
                    }

                    if (id == 6005 &&
                        source.Equals("EventLog", StringComparison.OrdinalIgnoreCase))
                    {
                        return entry.TimeGenerated;
                    }

                    if (id == 1 &&
                        source.Equals("Microsoft-Windows-Power-Troubleshooter", StringComparison.OrdinalIgnoreCase))
                    {
                        return entry.TimeGenerated;
                    }

                    if (id == 107 &&
                        source.Equals("Microsoft-Windows-Kernel-Power", StringComparison.OrdinalIgnoreCase))
                    {
                        return entry.TimeGenerated;
                    }
                }
            }
        }
        catch
        {
        }

        // Reached when nothing matched or an exception was swallowed above, which lets GetUptime
        // use the tick count.
        return null;
    }
}

/*
 * Contract for the elapsed time that the scheduler converts into whole uptime days.
 */
namespace RENBENEX.Pulse.Services;

public interface IUptimeService
{
    TimeSpan GetUptime();
}

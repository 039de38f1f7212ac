/*
 * Ordered severity levels the scheduler picks from whole days of uptime.
 */
namespace RENBENEX.Pulse.Models;

public enum AlertTier
{
    None = 0,
    Tier1Warning = 1,
    Tier2StrongWarning = 2
}

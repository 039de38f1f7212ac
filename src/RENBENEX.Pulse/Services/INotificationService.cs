/*
 * Contract for showing a reminder for a tier and a whole-day uptime count.
 */
namespace RENBENEX.Pulse.Services;

public interface INotificationService
{
    void ShowReminder(Models.AlertTier tier, int days);
}

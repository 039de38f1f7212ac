/*
 * Contract for obtaining settings; the scheduler asks for them on every tick.
 */
namespace RENBENEX.Pulse.Services;

public interface IConfigProvider
{
    Models.PulseConfig GetConfig();
    void Refresh();
}

/*
 * Test config source: GetConfig hands back one shared PulseConfig instance until Refresh reloads
 * the appSettings section and replaces it.
 */
using System.Configuration;
using System.Windows.Threading;
using RENBENEX.Pulse.Models;

namespace RENBENEX.Pulse.Services;

/// <summary>
/// Mock implementation for quick testing UI.
/// </summary>
public class MockConfigProvider : IConfigProvider
{
    private PulseConfig _config = new PulseConfig();

    public PulseConfig GetConfig()
    {
        return _config;
    }

    public void Refresh()
    {
        ConfigurationManager.RefreshSection("appSettings");
        _config = new PulseConfig();
    }
}

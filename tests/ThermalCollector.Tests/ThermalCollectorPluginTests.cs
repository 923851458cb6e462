/*
 * Checks that starting the collector with a plugin manager holding no CPS device throws
 * UnavailablePluginDependencyException.
 */
using Torritix.Client.Framework.Interfaces;
using Torritix.GalveVex.Plugins;
using Torritix.GalveVex.Sdk.Exceptions;
using Xunit;

namespace ThermalCollector.Tests;

public class ThermalCollectorPluginTests
{
    [Fact]
    public void OnStart_WithoutCps_Throws()
    {
        ThermalCollectorPlugin plugin = new(null!) { PluginManager = new PluginManager() };

        Assert.Throws<UnavailablePluginDependencyException>(plugin.OnStart);
    }
}

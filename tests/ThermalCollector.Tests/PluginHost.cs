using Torritix.Client.Framework.Interfaces;
using Torritix.GalveVex.Common;
using Torritix.GalveVex.Plugins;
using Torritix.GalveVex.Plugins.CommonPlatformServices;
using Torritix.GalveVex.Sdk.Common.Identifiers;
using Xunit;

// ProcessorAffinity lists the processors of the device loaded last: tests that load devices run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ThermalCollector.Tests;

internal static class PluginHost
{
    /// <summary>
    /// device.json is read from the build output folder, so it must be copied there.
    /// </summary>
    public static string SampleDevice => File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "device.json"));

    /// <summary>Starts ThermalCollector on the device as the example host does, and collects the datatype T.</summary>
    public static List<CollectionDatatypeItem<T>> Collect<T>(string device, string? itemId = null)
    {
        ThermalCollectorPlugin plugin = new(null!) { PluginManager = new PluginManager(Device.FromJson(device)) };
        plugin.OnStart();
        // The datatype is looked up by T's simple name, and a null id collects every item.
        return (List<CollectionDatatypeItem<T>>)plugin.Collect(typeof(T).Name, itemId is null ? ItemId.All : new ItemId(itemId));
    }
}

// Does the agent's part: loads a device into the CPS stand-in, starts ThermalCollector, collects one datatype
// and prints its items as JSON.
// Usage: ThermalHost <device.json> <datatype> [itemId]
using System.Text.Json;
using System.Text.Json.Serialization;
using Torritix.Client.Framework.Interfaces;
using Torritix.GalveVex.Plugins;
using Torritix.GalveVex.Plugins.CommonPlatformServices;
using Torritix.GalveVex.Sdk.Common.Identifiers;

try
{
    // The plug-in's manager holds only the device built from the first argument's JSON.
    ThermalCollectorPlugin plugin = new(null!) { PluginManager = new PluginManager(Device.FromJson(File.ReadAllText(args[0]))) };
    plugin.OnStart();
    // Without a third argument, every item of the datatype is collected.
    object items = plugin.Collect(args[1], args.Length > 2 ? new ItemId(args[2]) : ItemId.All);
    // Enums are written by name, so a location prints as Cpu, not as its number.
    Console.WriteLine(JsonSerializer.Serialize(items, new JsonSerializerOptions { WriteIndented = true, Converters = { new JsonStringEnumConverter() } }));
    return 0;
}
catch (Exception e)
{
    // Any failure, including a missing argument, prints only its message and exits with 1.
    Console.Error.WriteLine(e.Message);
    return 1;
}

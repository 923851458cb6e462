/*
 * Checks CpuThermalData collection on a made-up two-socket device, which gives one item per
 * socket, named Cpu_ and the socket id, holding package, TjMax, IA, GT and per-core temperatures.
 * The expected values are TjMax minus a register reading, with two exceptions: IA is read
 * directly, and the first socket's package temperature comes from IPF when a PackageTemp property
 * exists.
 */
using Torritix.GalveVex.Common;
using Torritix.GalveVex.Datatypes;
using Xunit;
using static ThermalCollector.Tests.PluginHost;

namespace ThermalCollector.Tests;

public class CpuThermalDataRetrieverTests
{
    private const string Socket1 = """{ "SocketId": 1, "CoreId": 0, "Registers": { "TemperatureTarget": 90, "PrimaryPlane0Temperature": 60, "ThermalStatusGT": 30, "PackageThermalStatus": 20, "ThermalStatus": 25 } }""";

    /// <summary>
    /// In the $$ raw string only {{ }} are holes, so single braces stay literal JSON; socket 0 has
    /// two cores, and its second core has only ThermalStatus.
    /// </summary>
    private static string TwoSockets(string ipf, string socket1) => $$"""
        {
          "Processors": [
            { "SocketId": 0, "CoreId": 0, "Registers": { "TemperatureTarget": 100, "PrimaryPlane0Temperature": 55, "ThermalStatusGT": 58, "PackageThermalStatus": 44, "ThermalStatus": 45 } },
            { "SocketId": 0, "CoreId": 1, "Registers": { "ThermalStatus": 50 } },
            {{socket1}}
          ],
          "Tapps": [ "ICpuMmioTapp", "IMsrTapp" ],
          "Ipf": { "Platform.SOC.Thermal.{{ipf}}": 3282 }
        }
        """;

    // package, TjMax, IA, GT, then each core
    private static int?[] Temperatures(CollectionDatatypeItem<CpuThermalData> cpu) =>
        [cpu.Data.PackageTemperatureInCelsius, cpu.Data.MaximumJunctionTemperatureInCelsius, cpu.Data.IACoreTemperatureInCelsius,
         cpu.Data.GTCoreTemperatureInCelsius, .. cpu.Data.Cores.Select(core => core.CoreTemperatureInCelsius)];

    [Fact]
    public void CollectsEachSocket_WithIpfPackageTemperatureOnTheFirst()
    {
        string device = TwoSockets("PackageTemp", Socket1);

        List<CollectionDatatypeItem<CpuThermalData>> all = Collect<CpuThermalData>(device);
        Assert.Equal(["Cpu_0", "Cpu_1"], all.Select(cpu => cpu.ItemId.ToString()));
        // Without IPF, socket 0's package would be 100 − 44 = 56, but here it is 55; GT is 100 −
        // 58 = 42, and the cores are 100 − 45 = 55 and 100 − 50 = 50.
        Assert.Equal(new int?[] { 55, 100, 55, 42, 55, 50 }, Temperatures(all[0]));
        Assert.Equal(new[] { 0, 1 }, all[0].Data.Cores.Select(core => core.Name));
        Assert.Equal(new int?[] { 70, 90, 60, 60, 65 }, Temperatures(all[1]));

        Assert.Equal(new int?[] { 70, 90, 60, 60, 65 }, Temperatures(Assert.Single(Collect<CpuThermalData>(device, "Cpu_1"))));
        // A socket id that no item has yields an empty list, whereas an unknown thermistor id
        // throws.
        Assert.Empty(Collect<CpuThermalData>(device, "Cpu_9"));
    }

    [Fact]
    public void WithoutIpfPackageTemp_FallsBackToMsr_AndAnUnreadableRegisterGivesNull()
    {
        List<CollectionDatatypeItem<CpuThermalData>> all = Collect<CpuThermalData>(TwoSockets("Other", Socket1.Replace("\"TemperatureTarget\": 90, ", "")));

        Assert.Equal(new int?[] { 56, 100, 55, 42, 55, 50 }, Temperatures(all[0]));
        // Without socket 1's TemperatureTarget, every value derived from TjMax is null, while IA,
        // read straight from PrimaryPlane0Temperature, stays 60.
        Assert.Equal(new int?[] { null, null, 60, null, null }, Temperatures(all[1]));
    }
}

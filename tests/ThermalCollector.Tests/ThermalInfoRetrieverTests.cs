/*
 * Checks thermistor collection from the sample device and from small inline devices. Each item id
 * is Thermistor_, the location and the index. A thermistor without a reading keeps a null
 * temperature, and asking for an id that no thermistor has throws ArgumentOutOfRangeException.
 */
using Torritix.GalveVex.Common;
using Torritix.GalveVex.Datatypes;
using Xunit;
using static ThermalCollector.Tests.PluginHost;

namespace ThermalCollector.Tests;

public class ThermalInfoRetrieverTests
{
    [Fact]
    public void ThermalInfo_ReadsEachThermistor()
    {
        // The last thermistor has no reading, so its null temperature prints as nothing after the
        // trailing space.
        Assert.Equal(["Thermistor_Cpu_0 CPU Proximity Cpu 52.5", "Thermistor_Gpu_0 GPU Gpu 47", "Thermistor_Ambient_0 Ambient Ambient 31", "Thermistor_Cpu_1 CPU VR Cpu "],
                     Collect<ThermalInfo>(SampleDevice).Select(i => $"{i.ItemId} {i.Data.Description} {i.Data.Location} {i.Data.TemperatureInCelsius}"));
    }

    [Fact]
    public void ThermalStaticInfo_ReadsEachThermistor()
    {
        Assert.Equal(["Thermistor_Cpu_0 CPU Proximity Cpu", "Thermistor_Gpu_0 GPU Gpu", "Thermistor_Ambient_0 Ambient Ambient", "Thermistor_Cpu_1 CPU VR Cpu"],
                     Collect<ThermalStaticInfo>(SampleDevice).Select(i => $"{i.ItemId} {i.Data.Description} {i.Data.Location}"));
    }

    [Fact]
    public void RepeatedIndex_KeepsTheLater_AndTypeWithoutLocation_IsUnknown()
    {
        // Type 9 names no ThermalType member; the test expects the later entry with index 0 to
        // win, and its location and item id to say Unknown.
        string device = """{ "Thermals": [ { "Index": 0, "Name": "first", "Type": "Cpu" }, { "Index": 0, "Name": "later", "Type": 9 } ] }""";

        CollectionDatatypeItem<ThermalInfo> item = Assert.Single(Collect<ThermalInfo>(device));
        Assert.Equal("Thermistor_Unknown_0 later Unknown", $"{item.ItemId} {item.Data.Description} {item.Data.Location}");
    }

    [Fact]
    public void ItemId_SelectsOneThermistor_OrThrowsWhereNoneHasIt()
    {
        Assert.Equal("CPU VR", Assert.Single(Collect<ThermalInfo>(SampleDevice, "Thermistor_Cpu_1")).Data.Description);
        Assert.Throws<ArgumentOutOfRangeException>(() => Collect<ThermalStaticInfo>(SampleDevice, "Thermistor_Cpu_9"));
    }
}

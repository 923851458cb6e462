/*
 * Checks that the USTT item carries the thermal mode from the device's Daci answer, and that a
 * Daci with no answer gives an empty list rather than an exception.
 */
using Torritix.GalveVex.Datatypes;
using Xunit;
using static ThermalCollector.Tests.PluginHost;

namespace ThermalCollector.Tests;

public class UserSelectableThermalTableDataRetrieverTests
{
    [Fact]
    public void CollectsTheBiosThermalMode()
    {
        var item = Assert.Single(Collect<UserSelectableThermalTablesInfo>(SampleDevice));

        Assert.Equal("USTT Balanced", $"{item.ItemId} {item.Data.CurrentThermalMode}");
    }

    [Fact]
    public void BiosWithoutTheAnswer_GivesNoItem()
    {
        Assert.Empty(Collect<UserSelectableThermalTablesInfo>("""{ "Daci": {} }"""));
    }
}

// Stand-in for the GalveVex agent's SDK: a thermistor's reading.
namespace Torritix.GalveVex.Sdk.Common;

public class TemperatureInfo
{
    public double CurrentTemp { get; init; }
}

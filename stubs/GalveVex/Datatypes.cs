// Stand-in for the GalveVex agent's datatypes: the members that ThermalCollector sets.
namespace Torritix.GalveVex.Datatypes;

public enum ThermalLocation
{
    Unknown,
    Cpu,
    Gpu,
    Memory,
    Ambient,
}

public class ThermalStaticInfo
{
    public string?         Description { get; set; }
    public ThermalLocation Location    { get; set; }
}

public class ThermalInfo : ThermalStaticInfo
{
    public double? TemperatureInCelsius { get; set; }
}

public enum USTTThermalMode
{
    Unknown,
    Off,
    Quiet,
    Balanced,
    Performance,
}

public class UserSelectableThermalTablesInfo
{
    public USTTThermalMode CurrentThermalMode { get; set; }
}

public class CpuThermalData
{
    public int?                  PackageTemperatureInCelsius         { get; set; }
    public int?                  MaximumJunctionTemperatureInCelsius { get; set; }
    public int?                  IACoreTemperatureInCelsius          { get; set; }
    public int?                  GTCoreTemperatureInCelsius          { get; set; }
    public List<CoreThermalData> Cores                               { get; } = [];
}

public class CoreThermalData
{
    public int  Name                     { get; set; }
    public int? CoreTemperatureInCelsius { get; set; }
}

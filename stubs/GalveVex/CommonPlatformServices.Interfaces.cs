// Stand-in for the Common Platform Services (CPS) plug-in's interfaces: the thermistors, register readers, Intel IPF and BIOS calls that ThermalCollector reads.
using Torritix.GalveVex.Sdk.Common;
using Torritix.GalveVex.Sdk.Common.Utilities.Logging;

namespace Torritix.GalveVex.Plugins.CommonPlatformServices.Interfaces;

public interface ICommonPlatformServices
{
    List<IThermal>? EnumerateThermals(SupportedDataRetrievalInterface dataRetrievalInterface);
    T? GetTapp<T>() where T : class;
    IIntelIpfClient GetIntelIpfClient();
    TResult CallDaciFunction<TFunction, TResult>();
}

public enum SupportedDataRetrievalInterface
{
    Unspecified,
}

public enum ThermalType
{
    Cpu,
    Gpu,
    Memory,
    Ambient,
}

public interface IThermal
{
    int         Index { get; }
    string      Name  { get; }
    ThermalType Type  { get; }

    TemperatureInfo? GetCurrentTemperatureReading();
}

public interface IProcessorAffinity
{
    int SocketId { get; }
    int CoreId   { get; }

    void Run(Action action);
}

public record TemperatureTarget(int MaxTemperature);
public record ThermalStatus(int Temperature);
public record PackageThermalStatus(int PackageTemperature);

public interface ICpuMmioTapp
{
    TemperatureTarget TemperatureTarget        { get; }
    uint              PrimaryPlane0Temperature { get; }
    ThermalStatus     ThermalStatusGT          { get; }
}

public interface IMsrTapp
{
    PackageThermalStatus PackageThermalStatus { get; }
    ThermalStatus        ThermalStatus        { get; }
}

public enum IpfPropertyType
{
    Int32,
}

public interface IIntelIpfClient
{
    Dictionary<string, IpfPropertyType> GetProperties(string domain);
    T? GetValue<T>(string name, bool logErrors, IDtpLog log) where T : struct;
}

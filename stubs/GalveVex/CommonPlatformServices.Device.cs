// Device stand-in for the Common Platform Services (CPS) plug-in {e61d6670-ae2c-4219-b2e8-d7aca45a8efe}:
// answers from a machine described in JSON (see stubs/device.json) instead of the hardware.
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using Torritix.GalveVex.Common.Utilities;
using Torritix.GalveVex.Plugins.CommonPlatformServices.Interfaces;
using Torritix.GalveVex.Sdk.Common;
using Torritix.GalveVex.Sdk.Common.Utilities.Logging;

namespace Torritix.GalveVex.Plugins.CommonPlatformServices;

public class Device : ICommonPlatformServices
{
    private static readonly JsonSerializerOptions Options = new() { Converters = { new JsonStringEnumConverter() } };

    public List<Thermal>                   Thermals   { get; init; } = [];
    public List<Processor>                 Processors { get; init; } = [];
    public List<string>                    Tapps      { get; init; } = [];
    public Dictionary<string, int>?        Ipf        { get; init; }
    public Dictionary<string, JsonElement> Daci       { get; init; } = [];

    /// <summary>Reads a device description; its processors become those that ProcessorAffinity lists.</summary>
    public static Device FromJson(string json)
    {
        Device device = JsonSerializer.Deserialize<Device>(json, Options)!;
        ProcessorAffinity.Loaded = [.. device.Processors];
        return device;
    }

    public List<IThermal>? EnumerateThermals(SupportedDataRetrievalInterface dataRetrievalInterface) => [.. Thermals];

    public T? GetTapp<T>() where T : class => Tapps.Contains(typeof(T).Name) ? new RegisterReader() as T : null;

    public IIntelIpfClient GetIntelIpfClient() => new IpfClient(Ipf ?? throw new NotSupportedException("the device has no Intel IPF"));

    public TResult CallDaciFunction<TFunction, TResult>()
    {
        string name = typeof(TFunction).Name;
        return Daci.TryGetValue(name, out JsonElement answer)
                   ? answer.Deserialize<TResult>(Options)!
                   : throw new KeyNotFoundException($"the BIOS has no answer to {name}");
    }
}

public class Thermal : IThermal
{
    public int         Index       { get; init; }
    public string      Name        { get; init; } = "";
    public ThermalType Type        { get; init; }
    public double?     CurrentTemp { get; init; }

    public TemperatureInfo? GetCurrentTemperatureReading() => CurrentTemp is null ? null : new TemperatureInfo { CurrentTemp = CurrentTemp.Value };
}

public class Processor : IProcessorAffinity
{
    [ThreadStatic]
    internal static Processor? Current;

    public int                     SocketId  { get; init; }
    public int                     CoreId    { get; init; }
    public Dictionary<string, int> Registers { get; init; } = [];

    public void Run(Action action)
    {
        Current = this;
        try
        {
            action();
        }
        finally
        {
            Current = null;
        }
    }
}

/// <summary>Reads a register, by the name of the property, from the processor that Run is on.</summary>
internal class RegisterReader : ICpuMmioTapp, IMsrTapp
{
    public TemperatureTarget    TemperatureTarget        => new(Read());
    public uint                 PrimaryPlane0Temperature => (uint)Read();
    public ThermalStatus        ThermalStatusGT          => new(Read());
    public PackageThermalStatus PackageThermalStatus     => new(Read());
    public ThermalStatus        ThermalStatus            => new(Read());

    private static int Read([CallerMemberName] string register = "")
    {
        Processor processor = Processor.Current ?? throw new InvalidOperationException($"{register} is read outside a processor's Run");
        return processor.Registers.TryGetValue(register, out int value)
                   ? value
                   : throw new KeyNotFoundException($"processor {processor.SocketId}.{processor.CoreId} has no register {register}");
    }
}

internal class IpfClient(Dictionary<string, int> properties) : IIntelIpfClient
{
    public Dictionary<string, IpfPropertyType> GetProperties(string domain) =>
        properties.Keys
                  .Where(name => name.StartsWith(domain + "."))
                  .ToDictionary(name => name[(domain.Length + 1)..], _ => IpfPropertyType.Int32);

    public T? GetValue<T>(string name, bool logErrors, IDtpLog log) where T : struct
    {
        if (properties.TryGetValue(name, out int value))
        {
            return (T)Convert.ChangeType(value, typeof(T));
        }

        if (logErrors)
        {
            log.Error($"IPF property {name} is not available");
        }

        return null;
    }
}

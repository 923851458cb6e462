/*
 * Reads per-socket CPU thermal data. Setup gets MMIO and MSR register readers and an IPF client
 * from the platform services. It also groups all processor affinities into sockets named
 * Cpu_{SocketId}. GetCpuThermalData then fills one CpuThermalData for each selected socket. Setup
 * must run first, because the socket list is only assigned there. A reader that could not be
 * obtained stays null, and the fields it feeds are left unset. GT, core and MSR-based package
 * temperatures are TjMax minus a digital readout, so they depend on the MMIO TjMax read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torritix.GalveVex.Common.Utilities;
using Torritix.GalveVex.Datatypes;
using Torritix.GalveVex.Plugins.CommonPlatformServices.Interfaces;
using Torritix.GalveVex.Plugins.CommonPlatformServices.Utilities;
using Torritix.GalveVex.Sdk.Common.Identifiers;
using Torritix.GalveVex.Sdk.Common.Utilities.Logging;

namespace Torritix.GalveVex.Plugins;

//Interface
internal interface ICpuThermalDataRetriever
{
    void Setup(params object[] args);
    IEnumerable<(ItemId id, CpuThermalData data)> GetCpuThermalData(ItemId itemId);
}

//Implementation
internal class CpuThermalDataRetriever : ICpuThermalDataRetriever
{
    private ICpuMmioTapp? _mmioTappReader;
    private IMsrTapp?     _msrTappReader;

    private IIntelIpfClient? _ipfClient;
    private IDtpLog          _log = null!;

    /// <summary>
    /// One entry per socket, pairing the socket's ItemId with every affinity entry that shares its
    /// SocketId; it is built once in Setup and reused by every call.
    /// </summary>
    private (ItemId id, IProcessorAffinity[] socket)[] _staticCpuList = null!;

    /// <summary>
    /// Expects args[0] to be the ICommonPlatformServices and args[1] the IDtpLog; the casts throw
    /// if the order or types differ. The log is assigned first so that the failures below can be
    /// reported.
    /// </summary>
    public void Setup(params object[] args)
    {
        _log = (IDtpLog)args[1];
        ICommonPlatformServices cps = (ICommonPlatformServices)args[0];
        _mmioTappReader = cps.GetTapp<ICpuMmioTapp>();
        if (_mmioTappReader is null)
        {
            _log.Error("failed to obtain MMIO reader");
        }

        _msrTappReader = cps.GetTapp<IMsrTapp>();
        if (_msrTappReader is null)
        {
            _log.Error("failed to obtain MSR reader");
        }

        try
        {
            _ipfClient = cps.GetIntelIpfClient();
            string domain = "Platform.SOC.Thermal";
            Dictionary<string, IpfPropertyType> ipfProperties = _ipfClient.GetProperties(domain);

            // A missing PackageTemp property is handled like any IPF failure: the catch below logs
            // it and nulls the client, so no package temperature is later read from IPF.
            if (!ipfProperties.ContainsKey("PackageTemp"))
            {
                throw new Exception("PackageTemp is not supported");
            }

            List<string> lines = new() { $"data items supported at domain '{domain}':" };
            foreach ((string propName, IpfPropertyType propType) in ipfProperties)
            {
                lines.Add($"  {propName}: {propType}");
            }

            _log.Trace(string.Join(Environment.NewLine, lines));
        }
        catch (Exception e)
        {
            _log.Error("failed to initialize Intel IPF: " + e.Message);
            _ipfClient = null;
        }

        // Affinities are grouped by SocketId, so sockets 0 and 1 yield items Cpu_0 and Cpu_1, each
        // holding its own affinities.
        _staticCpuList = ProcessorAffinity.GetAllProcessorAffinities(_log)
                                          .GroupBy(p => p.SocketId)
                                          .Select(pGroup => (new ItemId($"Cpu_{pGroup.Key}"), pGroup.ToArray()))
                                          .ToArray();
    }

    /// <summary>
    /// An ItemId that is neither IsAll nor a known socket id gives an empty result rather than an
    /// error.
    /// </summary>
    public IEnumerable<(ItemId id, CpuThermalData data)> GetCpuThermalData(ItemId itemId)
    {
        (ItemId id, IProcessorAffinity[] socket, CpuThermalData msg)[] cpuListData =
            _staticCpuList.Where(x => itemId.IsAll || x.id == itemId)
                          .Select(cpu => (cpu.id, cpu.socket, new CpuThermalData()))
                          .ToArray();

        // Null when the IPF client is absent; the conditional access then skips the read entirely.
        int? packageTemperature = _ipfClient?.GetValue<int>("Platform.SOC.Thermal.PackageTemp", true, _log);
        if (packageTemperature.HasValue && _staticCpuList.Any())
        {
            // PackageTemp is not reported on a per CPU basis, so always apply the value to the first one
            CpuThermalData? firstCpuData = cpuListData.FirstOrDefault(x => x.id == _staticCpuList[0].id).msg;
            if (firstCpuData is not null)
            {
                // Integer arithmetic on int?: a raw value of 3232 gives (3232 - 2732) / 10 = 50,
                // with any remainder truncated. The value goes only to the socket listed first in
                // _staticCpuList, and only if that socket was selected.
                firstCpuData.PackageTemperatureInCelsius = (packageTemperature - 2732) / 10;
            }
        }

        foreach ((ItemId _, IProcessorAffinity[] socket, CpuThermalData msg) in cpuListData)
        {
            // Wraps each register read so that an exception is logged and becomes null. Only that
            // one field stays empty, and the rest of the collection goes on.
            T? GetValue<T>(Func<T> func) where T : struct
            {
                try
                {
                    return func();
                }
                catch (Exception e)
                {
                    _log.Error(e, "failed to read register");
                    return null;
                }
            }

            int? tjmax = null;
            // Socket-level registers are read inside Run on the socket's first affinity entry. The
            // lambda captures msg and tjmax, so the tjmax set here is also used by the per-core
            // reads below.
            socket.First().Run(() =>
            {
                if (_mmioTappReader is not null)
                {
                    msg.MaximumJunctionTemperatureInCelsius = tjmax = GetValue(() => _mmioTappReader.TemperatureTarget.MaxTemperature);
                    msg.IACoreTemperatureInCelsius          = (int?)GetValue(() => _mmioTappReader.PrimaryPlane0Temperature);

                    int? digitalTemp = GetValue(() => _mmioTappReader.ThermalStatusGT.Temperature);
                    // Lifted int? subtraction: if either TjMax or the readout is null, the result
                    // is null; for example, TjMax 100 and readout 35 give 65.
                    msg.GTCoreTemperatureInCelsius = tjmax - digitalTemp;
                }

                if (_msrTappReader is not null)
                {
                    // The MSR package reading is only a fallback, used when the IPF value was not
                    // applied to this socket. Without the MMIO reader, tjmax is null and so is
                    // this result.
                    if (msg.PackageTemperatureInCelsius is null)
                    {
                        msg.PackageTemperatureInCelsius = tjmax - GetValue(() => _msrTappReader.PackageThermalStatus.PackageTemperature);
                    }
                }
            });

            // Adds one CoreThermalData per distinct CoreId within the socket, named after that
            // CoreId and read through the core's first affinity entry.
            msg.Cores.AddRange(socket
                               .GroupBy(p => p.CoreId)
                               .Select(core =>
                               {
                                   CoreThermalData coreMsg = new() { Name = core.Key };
                                   core.First().Run(() =>
                                   {
                                       if (_msrTappReader is not null)
                                       {
                                           int? digitalTemp = GetValue(() => _msrTappReader.ThermalStatus.Temperature);
                                           coreMsg.CoreTemperatureInCelsius = tjmax - digitalTemp;
                                       }
                                   });

                                   return coreMsg;
                               }));
        }

        return cpuListData.Select(cpu => (cpu.id, cpu.msg)).ToList();
    }
}

/*
 * Plugin that exposes four thermal collection methods. OnStart resolves the latest
 * ICommonPlatformServices plugin and uses it to create the thermal info and thermal-table
 * retrievers and to set up the CPU thermal retriever. Each [CollectionMethod] answers a request
 * for an ItemId, returning all items for IsAll or filtering to the requested one. OnStart must run
 * before any collection, since the retrievers are created there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Interfaces;
using Torritix.GalveVex.Common;
using Torritix.GalveVex.Common.Attributes;
using Torritix.GalveVex.Common.Utilities.BaseClasses;
using Torritix.GalveVex.Datatypes;
using Torritix.GalveVex.Plugins.CommonPlatformServices.Interfaces;
using Torritix.GalveVex.Sdk.Common.Identifiers;
using Torritix.GalveVex.Sdk.Exceptions;

namespace Torritix.GalveVex.Plugins;

[DtpPlugin(Id, Name, Description)]
[PluginRequires(Id = "{e61d6670-ae2c-4219-b2e8-d7aca45a8efe}", Version = "1.0.0.0")]
public class ThermalCollectorPlugin : BaseCollectorPlugin
{
    private const    string                        Id                   = "{a6771514-d090-4278-860e-7f10da5f5cb8}";
    private const    string                        Name                 = "Thermal Plugin";
    private const    string                        LogId                = "TherColl";
    private const    string                        Description          = "Collect the information of the thermal status";
    private          IThermalInfoRetriever         _thermalInfoRetriever;
    private          IUserSelectableThermalTablesInfoRetriever _usttInfoRetriever;
    internal const   string                        ErrorMessage = "Failure during the collection of Thermal information.";
    private readonly ICpuThermalDataRetriever      _cpuThermalRetriever = new CpuThermalDataRetriever();

    /// <summary>
    /// The agent argument is not stored; only the log id reaches the base class.
    /// </summary>
    public ThermalCollectorPlugin(IAgent agent) : base(LogId)
    { }

    public override void OnStart()
    {
        // Takes the first ICommonPlatformServices plugin found at its latest version; without one
        // the plugin cannot start and throws.
        ICommonPlatformServices? cps = PluginManager
                                      .FindPluginsByType<ICommonPlatformServices>(PluginResolution.LatestVersion)
                                      .FirstOrDefault();
        if (cps is null)
        {
            throw new UnavailablePluginDependencyException($"{nameof(ICommonPlatformServices)} is not ready - the CPS cannot be resolved.");
        }

        _thermalInfoRetriever = new ThermalInfoRetriever(_log, cps);
        _usttInfoRetriever = new UserSelectableThermalTableDataRetriever(_log, cps);
        // The argument order must match the casts in Setup: services first, then the log.
        _cpuThermalRetriever.Setup(cps, _log);
    }

    [CollectionMethod]
    private List<CollectionDatatypeItem<ThermalInfo>> CollectThermalInfo(ItemId itemId, CancellationToken cancellationToken)
    {
        // If OnStart has not set the retriever, the list is empty, so IsAll gives an empty result
        // and any specific ItemId throws below.
        IEnumerable<CollectionDatatypeItem<ThermalInfo>> thermalInfoList = _thermalInfoRetriever?.GetAllThermalInfo() ?? Enumerable.Empty<CollectionDatatypeItem<ThermalInfo>>();

        if (itemId.IsAll)
        {
            return thermalInfoList.ToList();
        }

        List<CollectionDatatypeItem<ThermalInfo>> thermalInfoListFound = thermalInfoList.Where(item => item.ItemId == itemId).ToList();
        // Unlike the CPU method, an unknown ItemId is an error here rather than an empty list.
        if (!thermalInfoListFound.Any())
        {
            throw new ArgumentOutOfRangeException(nameof(itemId), $@"given value = {itemId} does not exist");
        }
        return thermalInfoListFound;
    }

    [CollectionMethod]
    private List<CollectionDatatypeItem<ThermalStaticInfo>> CollectThermalStaticInfo(ItemId itemId, CancellationToken cancellationToken)
    {
        // Same IsAll-or-filter rule as CollectThermalInfo, applied to the static thermal data,
        // including the exception for an unknown ItemId.
        IEnumerable<CollectionDatatypeItem<ThermalStaticInfo>> thermalInfoList = _thermalInfoRetriever?.GetAllThermalStaticInfo() ?? Enumerable.Empty<CollectionDatatypeItem<ThermalStaticInfo>>();

        if (itemId.IsAll)
        {
            return thermalInfoList.ToList();
        }

        List<CollectionDatatypeItem<ThermalStaticInfo>> thermalInfoListFound = thermalInfoList.Where(item => item.ItemId == itemId).ToList();
        if (!thermalInfoListFound.Any())
        {
            throw new ArgumentOutOfRangeException(nameof(itemId), $@"given value = {itemId} does not exist");
        }
        return thermalInfoListFound;
    }

    [CollectionMethod]
    private List<CollectionDatatypeItem<UserSelectableThermalTablesInfo>> CollectUSTTInfo(
        ItemId itemId, CancellationToken cancellationToken)
    {
        // The ItemId is ignored; the retriever's current-mode list is returned as it is.
        return _usttInfoRetriever.GetCurrentThermalMode();
    }

    [CollectionMethod]
    private List<CollectionDatatypeItem<CpuThermalData>> CollectCpuThermalData(ItemId itemId, CancellationToken _)
    {
        // Each item is stamped with its own DateTimeOffset.UtcNow during the projection, so
        // timestamps within one result can differ slightly.
        return _cpuThermalRetriever.GetCpuThermalData(itemId)
                                   .Select(x => new CollectionDatatypeItem<CpuThermalData>(x.data, x.id, DateTimeOffset.UtcNow))
                                   .ToList();
    }
}

// Stand-in for the GalveVex agent's SDK: the collector plug-in base, with the agent's dispatch to its collection methods.
using System.Reflection;
using Torritix.Client.Framework.Interfaces;
using Torritix.GalveVex.Common.Attributes;
using Torritix.GalveVex.Sdk.Common.Identifiers;
using Torritix.GalveVex.Sdk.Common.Utilities.Logging;

namespace Torritix.GalveVex.Common.Utilities.BaseClasses;

public abstract class BaseCollectorPlugin(string logId)
{
    protected readonly IDtpLog _log = new DtpLog(logId);

    public IPluginManager PluginManager { get; set; } = null!;

    public abstract void OnStart();

    /// <summary>Invokes the [CollectionMethod] whose items are of the named datatype; its exceptions come through unwrapped.</summary>
    public object Collect(string datatype, ItemId itemId)
    {
        MethodInfo method = GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic)
                                     .FirstOrDefault(m => m.IsDefined(typeof(CollectionMethodAttribute))
                                                          && m.ReturnType.GetGenericArguments()[0].GetGenericArguments()[0].Name == datatype)
                            ?? throw new ArgumentException($"no collection method for {datatype}");
        return method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, [itemId, CancellationToken.None], null)!;
    }
}

// Stand-in for the GalveVex agent's SDK: the agent and the plugin manager that the host hands plug-ins to.
using Torritix.Client.Framework.Common;

namespace Torritix.Client.Framework.Interfaces;

public interface IAgent
{
}

public interface IPluginManager
{
    IEnumerable<T> FindPluginsByType<T>(PluginResolution resolution);
}

public class PluginManager(params object[] plugins) : IPluginManager
{
    public IEnumerable<T> FindPluginsByType<T>(PluginResolution resolution) => plugins.OfType<T>();
}

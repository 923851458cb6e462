// Stand-in for the GalveVex agent's SDK: how a plug-in asks for another.
namespace Torritix.Client.Framework.Common;

public enum PluginResolution
{
    LatestVersion,
}

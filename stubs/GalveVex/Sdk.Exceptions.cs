// Stand-in for the GalveVex agent's SDK: a plug-in that another one needs is missing.
namespace Torritix.GalveVex.Sdk.Exceptions;

public class UnavailablePluginDependencyException(string message) : Exception(message);

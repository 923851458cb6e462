// Stand-in for the GalveVex agent's SDK: the logical processors, those of the device that the CPS stand-in loaded last.
using Torritix.GalveVex.Plugins.CommonPlatformServices.Interfaces;
using Torritix.GalveVex.Sdk.Common.Utilities.Logging;

namespace Torritix.GalveVex.Common.Utilities;

public static class ProcessorAffinity
{
    internal static IProcessorAffinity[] Loaded = [];

    public static IEnumerable<IProcessorAffinity> GetAllProcessorAffinities(IDtpLog log) => Loaded;
}

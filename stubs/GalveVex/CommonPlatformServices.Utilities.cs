// Stand-in for the Common Platform Services (CPS) plug-in's BIOS (DACI) calls.
using Torritix.GalveVex.Datatypes;

namespace Torritix.GalveVex.Plugins.CommonPlatformServices.Utilities;

public static class DaciFunctions
{
    public static class USTT
    {
        public class GetUSTT
        {
            public class Result
            {
                public USTTThermalMode CurrentThermalMode { get; init; }
            }
        }
    }
}

public class DaCallStandardInterface
{
    public int Class    { get; init; }
    public int Selector { get; init; }
    public int cbArg1   { get; init; }
}

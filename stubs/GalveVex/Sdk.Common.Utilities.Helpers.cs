// Stand-in for the GalveVex agent's SDK: enum helpers.
namespace Torritix.GalveVex.Sdk.Common.Utilities.Helpers;

public static class EnumValidator
{
    public static bool IsValid<T>(T value) where T : struct, Enum => Enum.IsDefined(value);
}

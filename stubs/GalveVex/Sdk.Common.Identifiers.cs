// Stand-in for the GalveVex agent's SDK: the id of a collected item.
using System.Text.Json.Serialization;

namespace Torritix.GalveVex.Sdk.Common.Identifiers;

public record ItemId(string Value)
{
    public static readonly ItemId All = new("*");

    [JsonIgnore]
    public bool IsAll => this == All;

    public override string ToString() => Value;
}

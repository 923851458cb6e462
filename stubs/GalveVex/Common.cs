// Stand-in for the GalveVex agent's SDK: a collected item and the retrievers' base.
using Torritix.GalveVex.Sdk.Common.Identifiers;

namespace Torritix.GalveVex.Common;

public record CollectionDatatypeItem<T>(T Data, ItemId ItemId, DateTimeOffset Timestamp);

public abstract class DebugExProperty
{
}

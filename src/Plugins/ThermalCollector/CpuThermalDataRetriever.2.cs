using Torritix.GalveVex.Datatypes;
using Torritix.GalveVex.Sdk.Common.Identifiers;

namespace Torritix.GalveVex.Plugins;

internal interface ICpuThermalDataRetriever
{
	void Setup(params object[] args);
	IEnumerable<(ItemId, CpuThermalData)> GetCpuThermalData(ItemId itemId);
}

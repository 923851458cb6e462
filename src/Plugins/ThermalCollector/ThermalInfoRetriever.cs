/*
 * Turns the thermals reported by the common platform services into thermistor collection items.
 * The constructor fills a map keyed by thermal index once, and every later call reads only that
 * map. Both public methods walk the map, turn each thermal's type into a location, and number the
 * thermistors at each location from zero. That gives item ids of the form
 * Thermistor_{location}_{count}, and all items from one call share a single timestamp. The dynamic
 * method adds a current temperature reading, while the static one carries only the description and
 * location.
 */
using Torritix.GalveVex.Common;
using Torritix.GalveVex.Datatypes;
using Torritix.GalveVex.Plugins.CommonPlatformServices.Interfaces;
using Torritix.GalveVex.Sdk.Common;
using Torritix.GalveVex.Sdk.Common.Identifiers;
using Torritix.GalveVex.Sdk.Common.Utilities.Helpers;
using Torritix.GalveVex.Sdk.Common.Utilities.Logging;

namespace Torritix.GalveVex.Plugins;

//Interface
public interface IThermalInfoRetriever
{
	/// <summary>
	///   Collects thermal info from thermistors and parses it to a list of <see cref="ThermalInfo" />.
	/// </summary>
	/// <returns>A list of thermal info retrieved from thermistors</returns>
	List<CollectionDatatypeItem<ThermalInfo>> GetAllThermalInfo();

	List<CollectionDatatypeItem<ThermalStaticInfo>> GetAllThermalStaticInfo();
}

//Implementation
public class ThermalInfoRetriever : DebugExProperty, IThermalInfoRetriever
{
	private readonly IDtpLog _log;
	/// <summary>
	/// The key is the thermal's Index. If the platform reports the same index twice, the later
	/// entry replaces the earlier one.
	/// </summary>
	private readonly Dictionary<int, IThermal> _thermalMap = new();

	public ThermalInfoRetriever(IDtpLog log, ICommonPlatformServices cps)
	{
		_log = log;
		// If the enumeration returns null, the map stays empty and both collection methods return
		// empty lists.
		cps.EnumerateThermals(SupportedDataRetrievalInterface.Unspecified)
			?.ForEach(item =>
			          {
				          // A duplicated index is logged as an error but not rejected, and the
				          // overwrite below still happens.
				          if (_thermalMap.ContainsKey(item.Index))
				          {
					          log.Error("retrieved thermal list contains invalid item")
					             .Debug($"{nameof(IThermal)}.{nameof(item.Index)} = {item.Index} is duplicated");
				          }

				          _thermalMap[item.Index] = item;
			          });
	}

	/// <summary>
	/// Returns null when the index is not in the map; otherwise returns the thermal's name with
	/// surrounding whitespace removed.
	/// </summary>
	private string? GetDescription(int index)
	{
		if (!_thermalMap.TryGetValue(index, out var thermal))
		{
			return null;
		}

		return thermal.Name.Trim();
	}

	private ThermalLocation GetLocation(int index)
	{
		ThermalLocation location = ThermalLocation.Unknown;

		if (_thermalMap.TryGetValue(index, out var thermal))
		{
			// Type values are offset by one into ThermalLocation. For example, type 2 gives
			// candidate 3, which is kept only if it is a defined member; otherwise the location
			// stays Unknown.
			var candidate = (ThermalLocation)((int)thermal.Type + 1);
			if (EnumValidator.IsValid(candidate))
			{
				location = candidate;
			}
		}

		return location;
	}

	private TemperatureInfo? GetCurrentTemperatureReading(int index)
	{
		if (!_thermalMap.TryGetValue(index, out var thermal))
		{
			return null;
		}

		return thermal.GetCurrentTemperatureReading();
	}

	public List<CollectionDatatypeItem<ThermalInfo>> GetAllThermalInfo()
	{
		var locationCountMap    = new Dictionary<ThermalLocation, int>();
		// One timestamp is taken before enumeration, so every item in this result carries the same
		// time.
		var now                 = DateTimeOffset.UtcNow;
		var allThermalInfoItems = _thermalMap.Select(item =>
		                                             {
			                                             var index = item.Value.Index;
			                                             var location = GetLocation(index);
			                                             // Counts per location: the first thermistor at a
			                                             // location gets 0 and the next gets 1. Two sensors
			                                             // sharing a location therefore get ids ending _0 and
			                                             // _1, in the map's enumeration order.
			                                             var count = locationCountMap.TryGetValue(location, out var c)
				                                                         ? c + 1
				                                                         : 0;
			                                             locationCountMap[location] = count;
			                                             var thermalInfo = new ThermalInfo
			                                                               {
				                                                               Description = GetDescription(index),
				                                                               Location    = location,
			                                                               };

			                                             // The temperature stays null when no reading is
			                                             // available.
			                                             thermalInfo.TemperatureInCelsius = GetCurrentTemperatureReading(index)?.CurrentTemp;

			                                             return new CollectionDatatypeItem<ThermalInfo>(
				                                             thermalInfo,
				                                             new ItemId($"Thermistor_{location}_{count}"),
				                                             now);
		                                             });

		// Select is deferred, so the lambda and its counter updates run here, exactly once per
		// call.
		return allThermalInfoItems.ToList();
	}

	public List<CollectionDatatypeItem<ThermalStaticInfo>> GetAllThermalStaticInfo()
	{
		var locationCountMap     = new Dictionary<ThermalLocation, int>();
		var now                  = DateTimeOffset.UtcNow;
		var allThermalInfoItems = _thermalMap.Select(item =>
		                                             {
			                                             var index = item.Value.Index;
			                                             var location = GetLocation(index);
			                                             // Uses the same numbering as GetAllThermalInfo.
			                                             // While the map is unchanged, the static and dynamic
			                                             // items for the same thermistor get matching ids.
			                                             var count = locationCountMap.TryGetValue(location, out var c)
				                                                         ? c + 1
				                                                         : 0;
			                                             locationCountMap[location] = count;
			                                             var thermalStaticInfo = new ThermalStaticInfo
			                                                                     {
				                                                                     Description = GetDescription(index),
				                                                                     Location    = location,
			                                                                     };
			                                             // No temperature reading is taken here, only
			                                             // descriptive fields.
			                                             return new CollectionDatatypeItem<ThermalStaticInfo>(
				                                             thermalStaticInfo,
				                                             new ItemId($"Thermistor_{location}_{count}"),
				                                             now);
		                                             });
		return allThermalInfoItems.ToList();
	}
}

/*
 * Reads the current user-selectable thermal mode through a typed DACI call on the common platform
 * services. It wraps the result as a single collection item with the fixed id "USTT" and the
 * current time. Any exception is logged and turned into an empty list, so callers receive either
 * one item or none. The class also holds a fixed call descriptor and a helper that maps a response
 * byte to a thermal mode.
 */
using Torritix.GalveVex.Common;
using Torritix.GalveVex.Datatypes;
using Torritix.GalveVex.Plugins.CommonPlatformServices.Interfaces;
using Torritix.GalveVex.Plugins.CommonPlatformServices.Utilities;
using Torritix.GalveVex.Sdk.Common.Identifiers;
using Torritix.GalveVex.Sdk.Common.Utilities.Helpers;
using Torritix.GalveVex.Sdk.Common.Utilities.Logging;

namespace Torritix.GalveVex.Plugins;

//Interface
public interface IUserSelectableThermalTablesInfoRetriever
{
	List<CollectionDatatypeItem<UserSelectableThermalTablesInfo>> GetCurrentThermalMode();
}

//Implementation
public class UserSelectableThermalTableDataRetriever : DebugExProperty, IUserSelectableThermalTablesInfoRetriever
{
	/// <summary>
	/// Descriptor with fixed class and selector values and no first argument, built once per
	/// instance.
	/// </summary>
	private readonly DaCallStandardInterface _getUSTTThermalInfoCommand = new()
	                                                                      {
		                                                                      Class    = 0x11,
		                                                                      Selector = 0x13,
		                                                                      cbArg1   = 0,
	                                                                      };

	private readonly ICommonPlatformServices _cps;
	private readonly IDtpLog                 _log;

	public UserSelectableThermalTableDataRetriever(IDtpLog log, ICommonPlatformServices cps)
	{
		_log = log;
		_cps = cps;
	}

	public List<CollectionDatatypeItem<UserSelectableThermalTablesInfo>> GetCurrentThermalMode()
	{
		try
		{
			// The typed call returns the result object directly, and any failure inside it
			// surfaces as an exception caught below.
			var result = _cps.CallDaciFunction<DaciFunctions.USTT.GetUSTT, DaciFunctions.USTT.GetUSTT.Result>();

			// The fixed id means every successful call reports the same item identity, with only
			// the mode and timestamp changing.
			return [
					   new CollectionDatatypeItem<UserSelectableThermalTablesInfo>(
					                                                               new UserSelectableThermalTablesInfo
					                                                               {
						                                                               CurrentThermalMode = result.CurrentThermalMode,
					                                                               },
					                                                               new ItemId("USTT"),
					                                                               DateTimeOffset.UtcNow),
				   ];
		}
		catch (Exception ex)
		{
			// The exception is logged here and not rethrown, so a failed read produces no item
			// rather than failing the caller.
			_log.Error(ex, $"{nameof(GetCurrentThermalMode)}: Unexpected error");
			return [];
		}
	}

	/// <summary>
	/// Only the four single-bit values map to a mode, so 0x04 gives Balanced. Any other byte, such
	/// as 0x00, 0x03 or 0x10, yields Unknown.
	/// </summary>
	private static USTTThermalMode GetThermalMode(byte cbRes3) => cbRes3 switch
	                                                              {
		                                                              0x01 => USTTThermalMode.Off,
		                                                              0x02 => USTTThermalMode.Quiet,
		                                                              0x04 => USTTThermalMode.Balanced,
		                                                              0x08 => USTTThermalMode.Performance,
		                                                              _ => USTTThermalMode.Unknown,
	                                                              };
}

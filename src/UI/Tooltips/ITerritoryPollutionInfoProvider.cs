/*
 * Returns territory pollution info by reference, so callers reach the referenced value directly
 * instead of a copy.
 */
using Cyrotor.Mercury.Interop;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public interface ITerritoryPollutionInfoProvider
	{
		ref TerritoryPollutionInfo TerritoryPollutionInfoRef { get; }
	}
}

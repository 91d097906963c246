/*
 * Holds territory pollution info for a tooltip, together with an entity GUID and status category
 * names. TerritoryPollutionInfoRef returns a reference to the field, so readers use the struct
 * without copying it, and writes through that reference change the stored value.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Tooltips;

namespace Cyrotor.Mercury.UI;

public class TerritoryPollutionTooltipTarget : ITerritoryPollutionInfoProvider, IStatusEntityProvider
{
	public TerritoryPollutionInfo TerritoryPollutionInfo;

	public ref TerritoryPollutionInfo TerritoryPollutionInfoRef => ref TerritoryPollutionInfo;

	public SimulationEntityGUID SimulationEntityGUID { get; set; }

	public ListOfStruct<StaticString> StatusCategoriesNames { get; set; }
}

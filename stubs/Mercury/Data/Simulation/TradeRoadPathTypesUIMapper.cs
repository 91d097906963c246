// Stand-in for the game's data TradeRoadPathTypesUIMapper.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class TradeRoadPathTypesUIMapper : Cyrotor.UI.UIMapper
	{
		public string TradeRoadAssociatedDistrictName;
	}
}

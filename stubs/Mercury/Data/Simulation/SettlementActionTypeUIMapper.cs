// Stand-in for the game's data SettlementActionTypeUIMapper.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class SettlementActionTypeUIMapper : Cyrotor.UI.UIMapper
	{
	}
}

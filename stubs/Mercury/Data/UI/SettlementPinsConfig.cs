// Stand-in for the game's data SettlementPinsConfig.
namespace Cyrotor.Mercury.Data.UI
{
	public class SettlementPinsConfig
	{
	}
}

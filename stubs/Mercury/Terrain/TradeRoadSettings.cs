// Stand-in for the game's terrain renderer TradeRoadSettings.
namespace Cyrotor.Mercury.Terrain
{
	public class TradeRoadSettings
	{
		public class TradeRoadStyle
		{
		}
	}
}

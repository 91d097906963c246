// Stand-in for the game's interop type TradeSnapshot.AvailableForwardTradeRoadCollection.
namespace Cyrotor.Mercury.Interop
{
	public partial class TradeSnapshot
	{
		public struct AvailableForwardTradeRoadCollection
		{
			public Cyrotor.Mercury.Interop.AvailableTradeRoadInfo[] AvailableForwardTradeRoads;

			public int Count;
		}
	}
}

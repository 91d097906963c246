// Stand-in for the game's interop type AirportInfo: one airport a squadron may land at.
namespace Cyrotor.Mercury.Interop
{
	public partial struct AirportInfo
	{
		public int TileIndex;
	}
}

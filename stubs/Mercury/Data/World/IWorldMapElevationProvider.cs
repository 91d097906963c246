// Stand-in for the game's data IWorldMapElevationProvider.
namespace Cyrotor.Mercury.Data.World
{
	public interface IWorldMapElevationProvider
	{
		dynamic GetElevation(Cyrotor.Hexagon.OffsetCoords arg0);
	}
}

// Stand-in for the game's terrain renderer IWorldMapNaturalWonderProvider.
using Cyrotor.Mercury.Data.World;
using Cyrotor.Hexagon;

namespace Cyrotor.Mercury.Terrain
{
	public interface IWorldMapNaturalWonderProvider
	{
	}
}

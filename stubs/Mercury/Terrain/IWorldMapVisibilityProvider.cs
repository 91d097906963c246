// Stand-in for the game's terrain renderer IWorldMapVisibilityProvider.
using Cyrotor.Mercury.Data.World;
using Cyrotor.Hexagon;

namespace Cyrotor.Mercury.Terrain
{
	public interface IWorldMapVisibilityProvider
	{
	}
}

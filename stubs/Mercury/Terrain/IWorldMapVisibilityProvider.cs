// Stand-in for the game's terrain renderer IWorldMapVisibilityProvider.
namespace Cyrotor.Mercury.Terrain
{
	public interface IWorldMapVisibilityProvider
	{
	}
}

// Stand-in for the game's data IWorldMapVisibilityProvider.
namespace Cyrotor.Mercury.Data.World
{
	public interface IWorldMapVisibilityProvider
	{
	}
}

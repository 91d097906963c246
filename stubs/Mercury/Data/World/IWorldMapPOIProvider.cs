// Stand-in for the game's data IWorldMapPOIProvider.
namespace Cyrotor.Mercury.Data.World
{
	public interface IWorldMapPOIProvider
	{
	}
}

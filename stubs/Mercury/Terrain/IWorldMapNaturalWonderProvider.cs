// Stand-in for the game's terrain renderer IWorldMapNaturalWonderProvider.
namespace Cyrotor.Mercury.Terrain
{
	public interface IWorldMapNaturalWonderProvider
	{
	}
}

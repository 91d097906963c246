// Stand-in for the game's data IWorldMapNaturalWonderProvider.
namespace Cyrotor.Mercury.Data.World
{
	public interface IWorldMapNaturalWonderProvider
	{
	}
}

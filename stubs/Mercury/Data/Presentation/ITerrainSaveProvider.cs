// Stand-in for the game's data ITerrainSaveProvider.
namespace Cyrotor.Mercury.Data.Presentation
{
	public interface ITerrainSaveProvider
	{
	}
}

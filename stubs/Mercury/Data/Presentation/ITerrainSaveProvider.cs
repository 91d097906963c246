// Stand-in for the game's data ITerrainSaveProvider: what the terrain editor asks of the view that holds its map.
namespace Cyrotor.Mercury.Data.Presentation
{
	public interface ITerrainSaveProvider
	{
		Cyrotor.Mercury.Data.Simulation.TerrainSave TerrainSaveLoaded { get; }

		bool Save(Cyrotor.Mercury.Terrain.IWorldMapProvider worldMapProvider, string overrideName, byte[] picturePNG);
	}
}

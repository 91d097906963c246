// Stand-in for the game's world generator output: it holds what it was made from, and no world.
using Cyrotor.Mercury.Data.Presentation;

namespace Cyrotor.Mercury.WorldGenerator
{
	public class WorldGeneratorOutput
	{
		public WorldGeneratorInput Input;

		public TerrainSave ImportedTerrainSave;

		public int ImportedEmpireCount;

		public bool ImportedWorldWrap;

		public void Import(TerrainSave terrainSave, int empireCount, bool worldWrap)
		{
			this.ImportedTerrainSave = terrainSave;
			this.ImportedEmpireCount = empireCount;
			this.ImportedWorldWrap = worldWrap;
		}
	}
}

// Stand-in for the world generator's output; it records the input it was made from and holds no world.
namespace Cyrotor.Mercury.WorldGenerator
{
	public class WorldGeneratorOutput
	{
		public WorldGeneratorInput Input;
		public Cyrotor.Mercury.Data.Simulation.TerrainSave ImportedTerrainSave;
		public int EmpiresCount;
		public bool WorldWrap;

		public void Import(Cyrotor.Mercury.Data.Simulation.TerrainSave terrainSave, int empiresCount, bool worldWrap)
		{
			this.ImportedTerrainSave = terrainSave;
			this.EmpiresCount = empiresCount;
			this.WorldWrap = worldWrap;
		}
	}
}

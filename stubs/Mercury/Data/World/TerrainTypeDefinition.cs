// Stand-in for the game's data TerrainTypeDefinition.
namespace Cyrotor.Mercury.Data.World
{
	public class TerrainTypeDefinition : Cyrotor.Mercury.Data.OdinDatatableElement
	{
		public bool Water;
		public string name;

		public bool IsWater()
		{
			return this.Water;
		}
	}
}

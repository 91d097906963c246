// Stand-in for the game's data TerrainTypeDefinition.
namespace Cyrotor.Mercury.Data.World
{
	public class TerrainTypeDefinition : Cyrotor.Mercury.Data.OdinDatatableElement
	{
		public dynamic name;
	}
}

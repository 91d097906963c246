// Stand-in for the game's data BiomeDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.World
{
	public class BiomeDefinition : OdinDatatableElement
	{
		public Cyrotor.Framework.DatatableElementReference DefaultTerrainType;
		public string name;
	}
}

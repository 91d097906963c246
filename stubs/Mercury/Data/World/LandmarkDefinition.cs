// Stand-in for the game's data LandmarkDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.World
{
	public class LandmarkDefinition : OdinDatatableElement
	{
		public Cyrotor.Framework.DatatableElementReference[] DescritorReferences;
		public Cyrotor.Mercury.Data.World.LandmarkTypes LandmarkType;
		public int MinSize;
		public Cyrotor.Framework.DatatableElementReference TerrainTypeReference;
		public string name;
	}
}

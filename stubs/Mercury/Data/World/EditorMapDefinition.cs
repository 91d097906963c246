// Stand-in for the game's data EditorMapDefinition.
namespace Cyrotor.Mercury.Data.World
{
	public class EditorMapDefinition : Cyrotor.Mercury.Data.OdinDatatableElement
	{
		public string Map;
		public string MapName;
		public static dynamic Compare;
	}
}

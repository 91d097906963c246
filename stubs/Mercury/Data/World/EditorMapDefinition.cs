// Stand-in for the game's data EditorMapDefinition.
namespace Cyrotor.Mercury.Data.World
{
	public class EditorMapDefinition : Cyrotor.Mercury.Data.OdinDatatableElement
	{
		public string Map;
		public string MapName;

		public static int Compare(ref EditorMapDefinition left, ref EditorMapDefinition right)
		{
			return string.CompareOrdinal(left.MapName, right.MapName);
		}
	}
}

// Stand-in for the game's data EditorMapDefinition.
namespace Cyrotor.Mercury.Data.World
{
	public class EditorMapDefinition : Cyrotor.Mercury.Data.OdinDatatableElement
	{
	}
}

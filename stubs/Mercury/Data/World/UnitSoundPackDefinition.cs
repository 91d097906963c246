// Stand-in for the game's data UnitSoundPackDefinition.
namespace Cyrotor.Mercury.Data.World
{
	public class UnitSoundPackDefinition : Cyrotor.Mercury.Data.OdinDatatableElement
	{
	}
}

// Stand-in for the game's data DeedDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class DeedDefinition : Cyrotor.Mercury.Data.OdinDatatableElement
	{
	}
}

// Stand-in for the game's data EndGameDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class EndGameDefinition : Cyrotor.Mercury.Data.OdinDatatableElement
	{
	}
}

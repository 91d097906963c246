// Stand-in for the game's data SharedStateEventDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class SharedStateEventDefinition : Cyrotor.Mercury.Data.OdinDatatableElement
	{
	}
}

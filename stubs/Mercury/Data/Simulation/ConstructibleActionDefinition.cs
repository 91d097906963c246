// Stand-in for the game's data ConstructibleActionDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class ConstructibleActionDefinition : Cyrotor.Mercury.Data.Simulation.ConstructibleDefinition
	{
		public ConstructibleActionTypes ConstructibleActionType;
	}
}

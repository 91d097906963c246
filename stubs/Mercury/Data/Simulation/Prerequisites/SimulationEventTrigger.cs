// Stand-in for the game's data SimulationEventTrigger.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public class SimulationEventTrigger
	{
		public SimulationEventPrerequisite[] Prerequisites = new SimulationEventPrerequisite[0];
		public Cyrotor.Mercury.Data.Simulation.SimulationEventVariable[] Variables;
		public Cyrotor.Mercury.Data.Simulation.NarrativeEventConsequenceVariableDeclaration[] Signature;
	}
}

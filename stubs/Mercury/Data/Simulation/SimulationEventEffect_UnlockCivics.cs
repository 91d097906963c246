// Stand-in for the game's data SimulationEventEffect_UnlockCivics.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimulationEventEffect_UnlockCivics : Cyrotor.Mercury.Data.Simulation.SimulationEventEffect
	{
		public Cyrotor.Framework.DatatableElementReference CivicReference;
	}
}

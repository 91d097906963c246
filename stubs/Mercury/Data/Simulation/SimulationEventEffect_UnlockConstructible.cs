// Stand-in for the game's data SimulationEventEffect_UnlockConstructible.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimulationEventEffect_UnlockConstructible : Cyrotor.Mercury.Data.Simulation.SimulationEventEffect
	{
		public Cyrotor.Framework.DatatableElementReference[] ConstructibleReferences = new Cyrotor.Framework.DatatableElementReference[0];
	}
}

// Stand-in for the game's data SimulationEventEffect_SpawnArmy.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimulationEventEffect_SpawnArmy : SimulationEventEffect
	{
		public string ArmyName;
		public DatatableElementReference[] UnitDefinitions = new DatatableElementReference[0];
	}
}

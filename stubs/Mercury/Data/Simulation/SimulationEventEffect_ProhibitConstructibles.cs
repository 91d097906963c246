// Stand-in for the game's data SimulationEventEffect_ProhibitConstructibles.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimulationEventEffect_ProhibitConstructibles : SimulationEventEffect
	{
		public DatatableElementReference[] ConstructibleReferences = new DatatableElementReference[0];
	}
}

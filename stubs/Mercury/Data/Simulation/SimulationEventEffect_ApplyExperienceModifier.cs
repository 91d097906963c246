// Stand-in for the game's data SimulationEventEffect_ApplyExperienceModifier.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimulationEventEffect_ApplyExperienceModifier : SimulationEventEffect
	{
		public DatatableElementReference ExperienceModifierReference;
	}
}

// Stand-in for the game's data SimulationEventEffect.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimulationEventEffect
	{
		public bool Hidden;
		public string UIMapperOverride;
		public string SimulationEffectDescriptionOverride;
	}
}

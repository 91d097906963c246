// Stand-in for the game's data NationalProject_Leveling.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public class NationalProject_Leveling : Cyrotor.Mercury.Data.Simulation.ConstructibleDefinition
	{
		public Cyrotor.Mercury.Data.Simulation.SimulationEventEffect[] EffectByLevels;
		public Cyrotor.Mercury.Data.Simulation.SimulationEventEffect_UnlockConstructible RepeatingEffect;
	}
}

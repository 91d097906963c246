// Stand-in for the game's data SimulationEventEffect_SpawnNavalArmyOnSettlement.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimulationEventEffect_SpawnNavalArmyOnSettlement : SimulationEventEffect
	{
		public string ArmyName;
	}
}

// Stand-in for the game's data BattlePropertyPrerequisite.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public struct BattlePropertyPrerequisite
	{
		public enum Properties
		{
			None = 0,
			AttackerArmyRemainingUnits = 1,
			AttackerArmyFreeSpace = 2,
			DefenderArmyRemainingUnits = 3,
			LocalStrength = 4,
			ArmyRemainingStrength = 5,
			AttackerContenderExternalReinforcementFreeUnitSlot = 6,
			NeedGarrisonEvacuation = 7,
		}

		public Cyrotor.Mercury.Data.Simulation.Prerequisites.PropertyOperator Operator;
		public Properties Property;
		public Cyrotor.FixedPoint Value;
	}
}

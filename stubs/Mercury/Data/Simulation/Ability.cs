// Stand-in for the game's data short names of the abilities a unit is tagged with.
namespace Cyrotor.Mercury.Data.Simulation
{
	public static class Ability
	{
		public const UnitTagAsAbility CanFoundInWater = UnitTagAsAbility.CanFoundInWater;

		public const UnitTagAsAbility CanBomb = UnitTagAsAbility.CanBomb;

		public const UnitTagAsAbility CanAirExploration = UnitTagAsAbility.CanAirExploration;

		public const UnitTagAsAbility MissileStrike = UnitTagAsAbility.MissileStrike;

		public const UnitTagAsAbility NuclearStrike = UnitTagAsAbility.NuclearStrike;
	}
}

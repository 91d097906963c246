// Stand-in for the game's data BattlePanelPrerequisite.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public struct BattlePanelPrerequisite
	{
		public enum BattlePhase
		{
			None = 0,
			NoMatter = 1,
			DeploymentPhase = 2,
			PlayPhase = 3,
			ConfirmationPhase = 4,
			AftermathPhase = 5,
			Sieging = 6,
		}

		public enum RoleRequierement
		{
			None = 0,
			NoRole = 1,
			Attacking = 2,
			Defending = 3,
		}

		public enum SiegeStatusRequierement
		{
			None = 0,
			YouBesieger = 1,
			YouDefender = 2,
			YouBesieged = 3,
		}

		public bool IsContinueSiegeGreyedOut;
		public bool IsSiege;
		public RoleRequierement LocalEmpireRoleRequierement;
		public SiegeStatusRequierement LocalEmpireSiegeStatusRequierement;
		public bool ManualBattle;
		public bool OwnUnitSelected;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.BattlePanelPrerequisite.BattlePhase RequieredPhase;
	}
}

// Stand-in for the game's data PresentationEntityLevelBuildEnums.
namespace Cyrotor.Mercury.Data.Presentation
{
	public class PresentationEntityLevelBuildEnums
	{
		public enum DistrictState
		{
			None = 0,
			Functional = 1,
		}

		public enum EntityType
		{
			None = 0,
			Unit = 1,
			Construction = 2,
			Collectible = 3,
			SpawnPoint = 4,
			RoundHouse = 5,
			Jetty = 6,
			PresentationDistrict = 7,
		}

		public enum IconTileFeedback
		{
			None = 0,
		}

		public enum TileFeedback
		{
			None = 0,
			Default = 1,
			ZoneOfControl = 2,
			SelectedHappiness = 3,
			Selected = 4,
			Happiness = 5,
			EdgeNotGreen = 6,
			UnitSwap = 7,
			UnitRangedAttackTargetSelectedEnemy = 8,
			UnitRangedAttackTargetSelectedEmpty = 9,
			UnitRangedAttackTargetEnemy = 10,
			UnitRangedAttackTargetEmpty = 11,
			UnitDeployed = 12,
			Synergy = 13,
			ReinforceUnlocked = 14,
			ReinforceLocked = 15,
			RangeAttack = 16,
			Passage = 17,
			NuclearStrikeWarmUp = 18,
			NuclearStrike = 19,
			MissingFims = 20,
			CapturePointLost = 21,
			CapturePointGained = 22,
			ArrowNoSynergyNorFims = 23,
		}

		public enum CapturePointType
		{
			None = 0,
			Flag = 1,
			FX = 2,
			Bass = 3,
			Bonus = 4,
		}

		public enum HealthStatus
		{
			None = 0,
		}

		public enum FortificationLevel
		{
		}

		public enum Pollution
		{
		}

		public static DistrictState GetDistrictStateFromLevel(int arg0)
		{
			return default;
		}

		public static FortificationLevel GetFortificationLevelFromLevel(int arg0)
		{
			return default;
		}

		public static HealthStatus GetHealthStatusFromHealthProportion(float arg0)
		{
			return default;
		}

		public static Pollution GetPollutionFromNet(float arg0)
		{
			return default;
		}
	}
}

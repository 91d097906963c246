// Stand-in for the game's data DiplomaticMoralInfluenceType.
namespace Cyrotor.Mercury.Data.AI
{
	public enum DiplomaticMoralInfluenceType
	{
		None = 0,
		AttackingAggressive = 1,
		CaptureVillage = 2,
		Count = 3,
		CoveringOtherEmpire = 4,
		DiscussionOtherEmpire = 5,
		EnemyAtHome = 6,
		EnemyAtHomeClearance = 7,
		EnemyMilitaryForCivilianAction = 8,
		EnemyMilitaryForCivilianActionClearance = 9,
		GiftInfluence = 10,
		InnocentBencheKilled = 11,
		InnocentBencheNear = 12,
		MilitaryAction = 13,
		PublicOpinionVictory = 14,
		RefugePrivileged = 15,
		RefugeProtection = 16,
		RefugeProtectionOtherEmpire = 17,
		SharesRivals = 18,
		TreatyBreakAbortingDeclarationOfWar = 19,
	}
}

// Stand-in for the game's data PathArmyActionFailureFlags.
namespace Cyrotor.Mercury.Data.Tutorial
{
	[System.Flags]
	public enum PathArmyActionFailureFlags
	{
		None = 0,
		TargetUnreachable = 1 << 0,
		NoSettlerInSelectedForces = 1 << 1,
		GameRulesForbidDeclareWar = 1 << 2,
		GameRulesForbiddenOrNotWarring = 1 << 3,
		AlreadyHasPath = 1 << 4,
		VisibilityConstraint = 1 << 5,
		EmbarkConstraint = 1 << 6,
		DiplomacyConstraint = 1 << 7,
		OutsideOfGrid = 1 << 8,
		TerrainConstraint = 1 << 9,
	}
}

// Stand-in for the game's interop type PathArmyActionFailureFlags.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	[Flags]
	public enum PathArmyActionFailureFlags
	{
		None = 0,
		AlreadyHasPath = 1 << 0,
		DiplomacyConstraint = 1 << 1,
		EmbarkConstraint = 1 << 2,
		GameRulesForbidDeclareWar = 1 << 3,
		GameRulesForbiddenOrNotWarring = 1 << 4,
		NoSettlerInSelectedForces = 1 << 5,
		OutsideOfGrid = 1 << 6,
		TargetUnreachable = 1 << 7,
		TerrainConstraint = 1 << 8,
		VisibilityConstraint = 1 << 9,
	}
}

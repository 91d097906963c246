// Stand-in for the game's interop type BattleRetreatFailureFlags.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	[Flags]
	public enum BattleRetreatFailureFlags
	{
		None = 0,
		CurrentBattleStateIsNotConfirmationPhase = 1 << 0,
		CurrentBattleStateIsNotContenderRoundPhase = 1 << 1,
		CurrentBattleStateIsNotDeploymentPhase = 1 << 2,
	}
}

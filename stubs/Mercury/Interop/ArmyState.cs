// Stand-in for the game's interop type ArmyState.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum ArmyState
	{
		CutForest = 0,
		CuttingForest = 1,
		Idle = 2,
		Launching = 3,
		Loading = 4,
		Ransacking = 5,
	}
}

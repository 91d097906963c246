// Stand-in for the game's interop type AwakeState.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum AwakeState
	{
		Asleep = 0,
		Awake = 1,
		Awoken = 2,
		Defending = 3,
		Rest = 4,
		Sentry = 5,
		SkipOneTurn = 6,
		Sleep = 7,
		SleepUntilHealed = 8,
		Switch = 9,
	}
}

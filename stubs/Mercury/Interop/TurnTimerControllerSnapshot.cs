// Stand-in for the game's interop type TurnTimerControllerSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class TurnTimerControllerSnapshot : Snapshot<TurnTimerControllerSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public int Frame;

			public Cyrotor.Mercury.Interop.SandboxTimer Timer;

			public bool TimerIsRunning;

			public Cyrotor.Mercury.Interop.TurnTimerTypes TimerType;

			public int TotalTimerTime;
		}
	}
}

// Stand-in for the game's interop type ScenarioEditionSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class ScenarioEditionSnapshot : Snapshot<ScenarioEditionSnapshot.Data>
	{
		public partial class Data
		{
			public object AnimalGroupInfo;

			public int GetSpawnPointInfoAt(int arg0)
		{
			return default(int);
		}

			public object SpawnPointInfo;

		}

		public static object ActivationFlags;

	}
}

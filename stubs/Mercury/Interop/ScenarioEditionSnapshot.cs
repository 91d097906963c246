// Stand-in for the game's interop type ScenarioEditionSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class ScenarioEditionSnapshot : Snapshot<ScenarioEditionSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.AnimalGroupInfo> AnimalGroupInfo;

			public int GetSpawnPointInfoAt(int arg0)
		{
			return this.SpawnPointInfo.Data == null ? -1 : Array.FindIndex(this.SpawnPointInfo.Data, info => info.TileIndex == arg0);
		}

			public Cyrotor.Mercury.Interop.SpawnPointInfo SpawnPointInfo;
		}

		public void Start(object arg0)
		{
			this.Start();
		}

		public void Stop(object arg0)
		{
			this.Stop();
		}


		[Flags]
		public enum ActivationFlags
		{
			None = 0,
			SpawnPoint = 1 << 0,
		}
	}
}

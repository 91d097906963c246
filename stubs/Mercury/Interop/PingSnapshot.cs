// Stand-in for the game's interop type PingSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class PingSnapshot : Snapshot<PingSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public uint[] PingIndexPerContent;

			public Cyrotor.Mercury.ListOfStruct<Cyrotor.Mercury.Interop.PingSnapshot.PingInfoPerTile> PingPerTile;

			public Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.PingInfo> Pings;
		}

		public bool IsActive(object arg0)
		{
			return default(bool);
		}

		public void Start(object arg0)
		{
			this.Start();
		}

		public void Stop(object arg0)
		{
			this.Stop();
		}


		public partial struct PingInfoPerTile
		{
			public int PingCount;

			public int[] PingInfoIndexes;

			public int TileIndex;
		}

		[Flags]
		public enum ActivationFlags
		{
			None = 0,
			OverlayAny = 1 << 0,
		}
	}
}

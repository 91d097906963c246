// Stand-in for the game's interop type TerritoryGraphSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class TerritoryGraphSnapshot : Snapshot<TerritoryGraphSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public int GetTerritoryCenterTileIndex(int arg0)
		{
			return default(int);
		}

			public int[] MainNodeIndexPerTerritory;

			public Cyrotor.Mercury.Simulation.TerritoryNode[] TerritoryNodes;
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
			Borders = 1 << 0,
			Cultural = 1 << 1,
		}
	}
}

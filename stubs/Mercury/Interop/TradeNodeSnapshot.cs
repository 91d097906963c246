// Stand-in for the game's interop type TradeNodeSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class TradeNodeSnapshot : Snapshot<TradeNodeSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public Cyrotor.Mercury.Interop.TerritoryTradeNodeInfo[] TradeNodes;
		}

		public void Start(object arg0)
		{
			this.Start();
		}

		public void Start(Cyrotor.Mercury.Interop.TradeNodeSnapshot.ActivationFlags arg0, int arg1, int arg2)
		{
			this.Start();
		}

		public void Stop(object arg0)
		{
			this.Stop();
		}

		public void UpdateEmpireIndexes(int arg0, int arg1)
		{
		}


		[Flags]
		public enum ActivationFlags
		{
			None = 0,
			DisplayTradeRoads = 1 << 0,
			Presentation = 1 << 1,
		}
	}
}

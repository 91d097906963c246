// Stand-in for the game's interop type BombardmentAftermathSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class BombardmentAftermathSnapshot : Snapshot<BombardmentAftermathSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.BombardmentAftermathInfo> BombardmentAftermathInfo;

			public Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.BombardmentAftermathStack> BombardmentAftermathStack;
		}
	}
}

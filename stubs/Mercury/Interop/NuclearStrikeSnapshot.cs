// Stand-in for the game's interop type NuclearStrikeSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class NuclearStrikeSnapshot : Snapshot<NuclearStrikeSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.NuclearStrikeInfo> NuclearStrikes;
		}
	}
}

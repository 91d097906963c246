// Stand-in for the game's interop type DiplomaticSurrenderSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class DiplomaticSurrenderSnapshot : Snapshot<DiplomaticSurrenderSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public Cyrotor.Mercury.Interop.SurrenderProposition SurrenderProposition;
		}
	}
}

// Stand-in for the game's interop type EmpireNameSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EmpireNameSnapshot : Snapshot<EmpireNameSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
		}
	}
}

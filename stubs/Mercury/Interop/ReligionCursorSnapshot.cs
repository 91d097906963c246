// Stand-in for the game's interop type ReligionCursorSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class ReligionCursorSnapshot : Snapshot<ReligionCursorSnapshot.Data>
	{
		public partial class Data
		{
		}
	}
}

// Stand-in for the game's interop type AllSettlementsWindowSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class AllSettlementsWindowSnapshot : Snapshot<AllSettlementsWindowSnapshot.Data>
	{
		public partial class Data
		{
		}

		public System.Action PresentationDataChanged;

	}
}

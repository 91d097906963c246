// Stand-in for the game's interop type InGameOptionSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class InGameOptionSnapshot : Snapshot<InGameOptionSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public Cyrotor.Framework.Session.Metadata[] Metadata;
		}
	}
}

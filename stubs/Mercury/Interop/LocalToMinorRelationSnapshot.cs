// Stand-in for the game's interop type LocalToMinorRelationSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class LocalToMinorRelationSnapshot : Snapshot<LocalToMinorRelationSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public object GetRelationWith(int arg0)
		{
			return default(object);
		}
		}
	}
}

// Stand-in for the game's interop type LocalToMinorRelationSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class LocalToMinorRelationSnapshot : Snapshot<LocalToMinorRelationSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public Cyrotor.Mercury.Interop.PatronageRelationWithMajor GetRelationWith(int arg0)
		{
			return default(Cyrotor.Mercury.Interop.PatronageRelationWithMajor);
		}
		}
	}
}

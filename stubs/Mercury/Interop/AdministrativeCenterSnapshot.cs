// Stand-in for the game's interop type AdministrativeCenterSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class AdministrativeCenterSnapshot : Snapshot<AdministrativeCenterSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public Cyrotor.Mercury.ListOfStruct<Cyrotor.Mercury.Interop.AdministrativeCenterInfo> AdministrativeCenters;

			public int Frame;

			public Cyrotor.Mercury.ListOfStruct<Cyrotor.Mercury.Interop.AdministrativeCenterInfo> Roundhouses;
		}
	}
}

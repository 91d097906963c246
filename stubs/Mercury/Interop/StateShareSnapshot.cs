// Stand-in for the game's interop type StateShareSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class StateShareSnapshot : Snapshot<StateShareSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public int EventCount;

			public int Fame;

			public Cyrotor.Mercury.ListOfStruct<Cyrotor.Mercury.Interop.StateShareInfo> PublisherEvents;

			public int PublisherFame;

			public string PublisherName;

			public Cyrotor.Mercury.ListOfStruct<Cyrotor.Mercury.Interop.StateShareInfo> SubscriberEvents;
		}
	}
}

// Stand-in for the game's interop type CameraSequenceSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class CameraSequenceSnapshot : Snapshot<CameraSequenceSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public Cyrotor.Mercury.ListOfStruct<Cyrotor.Mercury.Interop.CameraSequenceInfo> CameraSequences;
		}
	}
}

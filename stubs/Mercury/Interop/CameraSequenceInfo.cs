// Stand-in for the game's interop type CameraSequenceInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct CameraSequenceInfo
	{
		public Cyrotor.Mercury.Interop.CameraSequenceType CameraSequence;

		public Cyrotor.Mercury.ListOfStruct<Cyrotor.Mercury.Interop.CameraSequenceAdditionalData> CameraSequenceAdditionalDatas;

		public Cyrotor.StaticString CameraSequenceName;

		public int EmpireIndex;

		public Cyrotor.Mercury.Data.Simulation.CameraSequenceNarratorData NarratorData;

		public int PoolAllocationIndex;

		public Cyrotor.Mercury.Interop.CameraSequenceState State;
	}
}

// Stand-in for the game's interop type DiplomaticGrievanceInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct DiplomaticGrievanceInfo
	{
		public Cyrotor.Mercury.Interop.DiplomaticGrievanceCategory Category;

		public Cyrotor.Mercury.Interop.DemandGain DemandGain;

		public Cyrotor.Mercury.Interop.DemandGainType DemandGainType;

		public int DemandIndex;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID EntityGUID;

		public System.Enum GrievanceType;

		public int MaxDuration;

		public int MyEmpireIndex;

		public int OriginalOffenderIndex;

		public int OtherEmpireIndex;

		public bool OverridedByDemand;

		public int PoolAllocationIndex;

		public bool Renounced;

		public int TileIndex;

		public int TurnWhenObserved;
	}
}

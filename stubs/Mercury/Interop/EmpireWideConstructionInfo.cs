// Stand-in for the game's interop type EmpireWideConstructionInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct EmpireWideConstructionInfo
	{
		public Cyrotor.FixedPoint Cost;

		public Cyrotor.Mercury.Data.Simulation.ConstructibleDefinition Definition;

		public int EmpireIndex;

		public Cyrotor.Mercury.Simulation.ConstructionFailureFlags FailureFlags;

		public bool IsAllocated;

		public bool IsFrozen;

		public int NumberOfRemainingProductionTurn;

		public Cyrotor.FixedPoint ProductionGainInPercent;

		public Cyrotor.FixedPoint ProductionInvestedInPercent;

		public Cyrotor.Mercury.ListOfStruct<int> SettlementParticipationIndices;

		public int TileIndex;
	}
}

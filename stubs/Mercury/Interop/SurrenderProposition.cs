// Stand-in for the game's interop type SurrenderProposition.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct SurrenderProposition
	{
		public Cyrotor.Mercury.Interop.TreatyStatus CurrentPropositionStatus;

		public Cyrotor.Mercury.Interop.SurrenderProposition[] Data;

		public int EmpireToFill;

		public Cyrotor.FixedPoint IncludedDemandCost;

		public Cyrotor.Mercury.Interop.SurrenderDemandInfo[] IncludedDemands;

		public Cyrotor.FixedPoint IncludedTerritoriesCost;

		public int LoserEmpire;

		public Cyrotor.Mercury.Interop.SurrenderMoneyRetribution MoneyRetribution;

		public Cyrotor.FixedPoint OverralDemandCost;

		public int PoolAllocationIndex;

		public Cyrotor.Mercury.Interop.SurrenderSubmissionDemand SubmissionDemand;

		public Cyrotor.Mercury.Interop.SurrenderTerritoryInfo[] SurrenderTerritories;

		public int WinnerEmpire;

		public Cyrotor.FixedPoint WinnerWarScore;
	}
}

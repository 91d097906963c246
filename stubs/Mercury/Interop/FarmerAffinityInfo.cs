// Stand-in for the game's interop type FarmerAffinityInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct FarmerAffinityInfo
	{
		public int FarmerAffinityCooldown;

		public Cyrotor.FixedPoint FarmerAffinityInfluenceCost;

		public bool IsCurrentlyActive;

		public int NumberOfSettlementStolenFrom;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID[] SettlementStolenFromGUIDs;

		public Cyrotor.FixedPoint[] SettlementStolenFromPopulationStolen;

		public Cyrotor.Mercury.Interop.AffinityActionInfo StealPopulation;

		public Cyrotor.FixedPoint TotalPopulationGain;
	}
}

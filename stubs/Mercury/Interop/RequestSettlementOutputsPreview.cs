// Stand-in for the game's interop type RequestSettlementOutputsPreview.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestSettlementOutputsPreview : Request
	{
		public Cyrotor.Mercury.Data.Simulation.WorkplaceTypes DestinationWorkplace;

		public Cyrotor.FixedPoint GrowthGainInPercent;

		public Cyrotor.FixedPoint GrowthNet;

		public Cyrotor.FixedPoint MoneyNet;

		public uint MovedPopulationsCount;

		public Cyrotor.Mercury.Data.Simulation.WorkplaceTypes OriginWorkplace;

		public int PopulationAssignedToFood;

		public int PopulationAssignedToIndustry;

		public int PopulationAssignedToMoney;

		public int PopulationAssignedToScience;

		public Cyrotor.FixedPoint ProductionNet;

		public Cyrotor.FixedPoint ScienceNet;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SettlementGuid;
	}
}

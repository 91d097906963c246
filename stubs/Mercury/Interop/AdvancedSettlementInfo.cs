// Stand-in for the game's interop type AdvancedSettlementInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct AdvancedSettlementInfo : IInfoWithSimulationEntityGUID
	{
		public Cyrotor.Mercury.Interop.CityFlags CityFlags;

		public Cyrotor.Mercury.Interop.ConstructionInfo CurrentConstructionInfo;

		public int EntityName;

		public int ExtensionDistrictsCount;

		public Cyrotor.FixedPoint Fortification;

		public int FoundationTurn;

		public Cyrotor.FixedPoint GrowthNet;

		public bool IsCapital;

		public Cyrotor.Mercury.Interop.SettlementActionInfo LiberateSettlementInfo;

		public Cyrotor.FixedPoint MoneyNet;

		public int Population;

		public Cyrotor.StaticString PopulationAssignmentPolicyDefinitionName;

		public Cyrotor.FixedPoint PopulationLimit;

		public Cyrotor.Mercury.Data.Simulation.WorkplaceTypes[] PriorityOrderedWorkplaces;

		public Cyrotor.FixedPoint ProductionNet;

		public Cyrotor.Mercury.Interop.SettlementResourceInfo[] ResourceInfo;

		public Cyrotor.FixedPoint ScienceNet;

		public Cyrotor.Mercury.Data.Simulation.SettlementStatuses SettlementStatus;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SimulationEntityGUID { get; set; }

		public Cyrotor.Mercury.Interop.EntityStatusSummary StatusSummary;

		public int TileIndex;
	}
}

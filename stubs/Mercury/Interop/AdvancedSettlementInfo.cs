// Stand-in for the game's interop type AdvancedSettlementInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct AdvancedSettlementInfo
	{
		public Cyrotor.Mercury.Interop.CityFlags CityFlags;

		public Cyrotor.Mercury.Interop.ConstructionInfo CurrentConstructionInfo;

		public int EntityName;

		public int ExtensionDistrictsCount;

		public object Fortification;

		public int FoundationTurn;

		public Cyrotor.Mercury.FixedPoint GrowthNet;

		public bool IsCapital;

		public object LiberateSettlementInfo;

		public Cyrotor.Mercury.FixedPoint MoneyNet;

		public int Population;

		public Cyrotor.StaticString PopulationAssignmentPolicyDefinitionName;

		public Cyrotor.Mercury.FixedPoint PopulationLimit;

		public Cyrotor.Mercury.Data.Simulation.WorkplaceTypes[] PriorityOrderedWorkplaces;

		public Cyrotor.Mercury.FixedPoint ProductionNet;

		public Cyrotor.Mercury.Interop.SettlementResourceInfo[] ResourceInfo;

		public Cyrotor.Mercury.FixedPoint ScienceNet;

		public Cyrotor.Mercury.Data.Simulation.SettlementStatuses SettlementStatus;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SimulationEntityGUID;

		public Cyrotor.Mercury.Interop.EntityStatusSummary StatusSummary;

		public int TileIndex;

	}
}

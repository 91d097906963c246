// Stand-in for the game's interop type LocalEmpireInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct LocalEmpireInfo
	{
		public Cyrotor.StaticString BuildingVisualAffinityDefinitionName;

		public bool CanEndTurn;

		public Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.ConstructionInfo> ConstructionInfo;

		public int[] CurrentArmyStripLimits;

		public Cyrotor.StaticString CurrentEraDefinitionName;

		public Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.DistrictInfo> DistrictInfo;

		public byte EmpireIndex;

		public int EraIndex;

		public int GetAllocatedSpawnPointInfoIndex(int arg0)
		{
			return default(int);
		}

		public int GetArmyIndex(object arg0)
		{
			return default(int);
		}

		public int GetDistrictIndex(Cyrotor.Mercury.Simulation.SimulationEntityGUID arg0)
		{
			return default(int);
		}

		public int GetDistrictIndexAt(object arg0)
		{
			return default(int);
		}

		public int GetSquadronIndex(object arg0)
		{
			return default(int);
		}

		public bool HasAnyGodResources;

		public bool IsReady;

		public Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.RoundHouseInfo> JettyInfo;

		public Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.RoundHouseInfo> RoundHouseInfo;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID[] SortedArmyGUIDs;

		public int SortedArmyGUIDsLength;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID[] SortedSettlementGUIDs;

		public int SortedSettlementGUIDsLength;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID[] SortedSquadronGUIDs;

		public int SortedSquadronGUIDsLength;

		public Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.SpawnPointInfo> SpawnPointInfo;

		public Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.TileInfo> TileInfo;

		public Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.TransitTileInfo> TransitTileInfo;
	}
}

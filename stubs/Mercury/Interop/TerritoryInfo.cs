// Stand-in for the game's interop type TerritoryInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct TerritoryInfo
	{
		public int[] AdjacentTerritoryIndexes;

		public ulong AdministrativeDistrictGUID;

		public int AdministrativeDistrictTileIndex;

		public bool Claimed;

		public byte EmpireIndex;

		public int ExploredByEmpires;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID GUID;

		public bool IsEdgeOfTheWorld;

		public bool IsOwnedByCity;

		public string LocalizedName;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SettlementGUID;

		public int SettlementIndex;

		public int[] TileIndexes;

		public Cyrotor.Mercury.WorldPosition VisualCenter;
	}
}

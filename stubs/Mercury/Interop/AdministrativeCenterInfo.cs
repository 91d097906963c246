// Stand-in for the game's interop type AdministrativeCenterInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct AdministrativeCenterInfo
	{
		public Cyrotor.FixedPoint AntiAirCombatStrength;

		public Cyrotor.Mercury.Interop.SettlementActionInfo DetachSettlementActionInfo;

		public Cyrotor.FixedPoint FaithProduced;

		public int NumberOfTurnBeforeCultureConversion;

		public int NumberOfTurnBeforeReligionConversion;

		public int SettlementIndex;

		public ulong SimulationEntityGuid;

		public int TerritoryIndex;

		public string TerritoryLocalizedName;

		public int TerritoryOwnerEmpireIndex;

		public int TileIndex;

		public int TradeRoadCount;

		public int[] TradeRoadIndexes;

		public Cyrotor.Mercury.Interop.AdministrativeCenterType Type;
	}
}

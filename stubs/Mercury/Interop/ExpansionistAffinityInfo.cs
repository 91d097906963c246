// Stand-in for the game's interop type ExpansionistAffinityInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct ExpansionistAffinityInfo
	{
		public Cyrotor.Mercury.Interop.AffinityActionInfo ArmyStealTerritory;

		public float Cooldown;

		public int CurrentTerritoryStartCost;

		public int CurrentTerritoryTurnRemaining;

		public int InitialTerritoryTurnRemaining;

		public bool IsArmyStealingTerritory;

		public bool IsCurrentlyActive;
	}
}

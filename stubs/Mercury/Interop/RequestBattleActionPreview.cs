// Stand-in for the game's interop type RequestBattleActionPreview.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestBattleActionPreview : Request
	{
		public ulong BattleGUID;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID BattleUnitGUID;

		public void Clear()
		{
		}

		public int DamageResultsCount;

		public Cyrotor.Mercury.WorldPosition Destination;

		public int ForcedPenultimateStepIndex;
	}
}

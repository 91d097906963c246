// Stand-in for the game's interop type ArmyCutForestActionInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct ArmyCutForestActionInfo
	{
		public float ComputeRemainingTurns(object arg0)
		{
			return default(float);
		}

		public object DestinationTerrainType;

		public object ProductionGain;

		public object RecipientSettlement;

		public object RecipientSiege;

		public object SiegePointNet;
	}
}

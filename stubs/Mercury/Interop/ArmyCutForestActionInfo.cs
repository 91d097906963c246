// Stand-in for the game's interop type ArmyCutForestActionInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct ArmyCutForestActionInfo
	{
		public int ComputeRemainingTurns(Cyrotor.FixedPoint arg0)
		{
			return default(int);
		}

		public byte DestinationTerrainType;

		public Cyrotor.FixedPoint ProductionGain;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID RecipientSettlement;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID RecipientSiege;

		public Cyrotor.FixedPoint SiegePointNet;
	}
}

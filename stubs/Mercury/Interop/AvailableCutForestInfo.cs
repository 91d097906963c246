// Stand-in for the game's interop type AvailableCutForestInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct AvailableCutForestInfo
	{
		public byte DestinationTerrainType;

		public int Duration;

		public int FailureFlags;

		public int ProductionGain;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID RecipientSettlement;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID RecipientSiege;

		public int SiegePointNet;

		public int TileIndex;
	}
}

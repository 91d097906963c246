// Stand-in for the game's interop type ArtificialWonderInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct ArtificialWonderInfo
	{
		public int ClaimerEmpireIndex;

		public int CurrentEmpireIndex;

		public Cyrotor.Mercury.Data.Simulation.ConstructibleDefinition Definition;

		public Cyrotor.Mercury.Simulation.ArtificialWonderFailureFlags FailureFlags;

		public Cyrotor.Mercury.Interop.ArtificialWonderStatuses Status;

		public int TileIndex;
	}
}

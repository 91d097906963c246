// Stand-in for the game's interop type MercenaryInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct MercenaryInfo
	{
		public int LenderEmpireIndex;

		public int NumberOfTurnRemaining;

		public int RenterEmpireIndex;
	}
}

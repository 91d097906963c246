// Stand-in for the game's interop type DiplomaticPropositionInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct DiplomaticPropositionInfo
	{
		public Cyrotor.FixedPoint Bribe;

		public int EmpireIndexWhoInitiated;

		public int EmpireIndexWhoNeedToSign;

		public Cyrotor.Mercury.Interop.TreatyStatus Status;
	}
}

// Stand-in for the game's interop type TreatyInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct TreatyInfo
	{
		public Cyrotor.Mercury.Interop.DiplomaticPropositionInfo PropositionInfo;

		public Cyrotor.Mercury.Data.Simulation.DiplomaticState TargetState;

		public Cyrotor.Mercury.Simulation.TreatyType TreatyType;
	}
}

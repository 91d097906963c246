// Stand-in for the game's interop type UpgradeAgreementProposition.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct UpgradeAgreementProposition
	{
		public Cyrotor.Mercury.Data.Simulation.AgreementCategory Category;

		public Cyrotor.Mercury.Interop.DiplomaticPropositionInfo PropositionInfo;
	}
}

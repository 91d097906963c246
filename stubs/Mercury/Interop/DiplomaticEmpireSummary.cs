// Stand-in for the game's interop type DiplomaticEmpireSummary.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct DiplomaticEmpireSummary
	{
		public int[] Badges;

		public int[] BadgesTimeOut;

		public int OwnerEmpireIndex;

		public int OwnerLiegeIndex;

		public Cyrotor.Mercury.Interop.DiplomaticRelationSummaryInfo[] RelationSummaries;
	}
}

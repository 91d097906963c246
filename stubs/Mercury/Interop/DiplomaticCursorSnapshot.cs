// Stand-in for the game's interop type DiplomaticCursorSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class DiplomaticCursorSnapshot : Snapshot<DiplomaticCursorSnapshot.Data>
	{
		public partial class Data
		{
			public int DemandEmpireIndex;

			public int DemandIndex;

			public int GrievanceEmpireIndex;

			public int GrievanceIndex;

			public int OtherEmpireIndex;

			public Cyrotor.Mercury.Interop.DiplomaticRelationDetailInfo RelationDetails;

		}
	}
}

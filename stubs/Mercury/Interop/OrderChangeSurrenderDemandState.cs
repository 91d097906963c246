// Stand-in for the game's interop type OrderChangeSurrenderDemandState.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderChangeSurrenderDemandState : Order
	{
		public Cyrotor.Mercury.Interop.DiplomaticGrievanceType GrievanceType;

		public bool Included;

		public int OtherEmpireIndex;

		public int SurrenderDemandIndex;
	}
}

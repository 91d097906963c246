// Stand-in for the game's interop type OrderChangeSurrenderSubmissionState.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderChangeSurrenderSubmissionState : Order
	{
		public bool Included;

		public int OtherEmpireIndex;
	}
}

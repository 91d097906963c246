// Stand-in for the game's interop type SurrenderSubmissionDemand.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct SurrenderSubmissionDemand
	{
		public Cyrotor.Mercury.Interop.SurrenderSubmissionFailureFlags FailureFlags;

		public bool Included;

		public Cyrotor.FixedPoint WarCost;
	}
}

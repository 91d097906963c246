// Stand-in for the game's interop type RequestDiplomaticMoraleDetails.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestDiplomaticMoraleDetails : Request
	{
		public int MyEmpireIndex;

		public int OtherEmpireIndex;

		public Cyrotor.Mercury.Interop.WorkingDiplomaticMoraleEvaluation Output;
	}
}

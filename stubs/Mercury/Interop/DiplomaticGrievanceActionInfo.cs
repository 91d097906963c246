// Stand-in for the game's interop type DiplomaticGrievanceActionInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct DiplomaticGrievanceActionInfo
	{
		public Cyrotor.Mercury.Interop.DiplomaticGrievanceActionFailureFlags[] FailureFlagsPerAvailableGrievance;
	}
}

// Stand-in for the game's interop type RequestReligionDetails.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestReligionDetails : Request
	{
		public bool[] IsReligiousStatePerEmpire;

		public int[] NumberOfFollowersPerEmpire;

		public int[] NumberOfHolySitesPerEmpire;

		public int ReligionIndex;
	}
}

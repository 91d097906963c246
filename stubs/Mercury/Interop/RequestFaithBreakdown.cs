// Stand-in for the game's interop type RequestFaithBreakdown.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestFaithBreakdown : Request
	{
		public Cyrotor.Mercury.Interop.PropertyBreakdownOutput PropertyBreakdownOutput;

		public int ReligionIndex;

		public int TerritoryIndex;
	}
}

// Stand-in for the game's interop type RequestPollutionTerritoryBreakdown.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestPollutionTerritoryBreakdown : Request
	{
		public void Clear()
		{
		}

		public Cyrotor.Mercury.Interop.PropertyBreakdownOutput PropertyBreakdownOutput;

		public int TerritoryIndex;
	}
}

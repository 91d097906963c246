// Stand-in for the game's interop type RequestMinorFactionRelationEvaluation.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestMinorFactionRelationEvaluation : Request
	{
		public int MinorFactionIndex;

		public int PatronIndex;

		public Cyrotor.Mercury.Interop.PropertyBreakdownOutput PropertyBreakdownOutput;
	}
}

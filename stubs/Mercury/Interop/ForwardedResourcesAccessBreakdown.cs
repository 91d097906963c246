// Stand-in for the game's interop type ForwardedResourcesAccessBreakdown.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class ForwardedResourcesAccessBreakdown : Request
	{
		public int EmpireIndex;

		public Cyrotor.Mercury.Interop.ForwardedResourcesEvaluation Output = new Cyrotor.Mercury.Interop.ForwardedResourcesEvaluation();
	}
}

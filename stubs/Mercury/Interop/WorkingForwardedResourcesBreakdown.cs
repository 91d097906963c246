// Stand-in for the game's interop type WorkingForwardedResourcesBreakdown.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum WorkingForwardedResourcesBreakdown
	{
		Luxury = 0,
		Money = 1,
		ResourceCategory = 2,
		Strategic = 3,
	}
}

// Stand-in for the game's interop type WorkingForwardedResourcesBreakdown.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class WorkingForwardedResourcesBreakdown
	{
		public static object ResourceCategory;

	}
}

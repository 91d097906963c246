// Stand-in for the game's interop type WorkingForwardedResourcesBreakdown.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class WorkingForwardedResourcesBreakdown
	{
		public enum ResourceCategory
		{
			Luxury = 0,
			Money = 1,
			Strategic = 2,
		}
	}
}

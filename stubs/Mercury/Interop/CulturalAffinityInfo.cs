// Stand-in for the game's interop type CulturalAffinityInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct CulturalAffinityInfo
	{
		public Cyrotor.Mercury.Interop.AffinityActionInfo CulturalAffinityAction;

		public Cyrotor.FixedPoint CultureAffinityActionCost;

		public Cyrotor.FixedPoint CultureAffinityCooldown;

		public bool IsCurrentlyActive;
	}
}

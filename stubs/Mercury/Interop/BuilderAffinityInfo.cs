// Stand-in for the game's interop type BuilderAffinityInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct BuilderAffinityInfo
	{
		public int CooldownDuration;

		public Cyrotor.Mercury.Interop.AffinityActionInfo IndustryMode;

		public bool IsCurrentlyActive;

		public bool IsToggledOn;

		public int RemainingCooldown;

		public Cyrotor.FixedPoint StabilityBonusFromCompletingConstruction;
	}
}

// Stand-in for the game's interop type ScientistAffinityInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct ScientistAffinityInfo
	{
		public int CooldownDuration;

		public bool IsCurrentlyActive;

		public bool IsToggledOn;

		public int RemainingCooldown;

		public Cyrotor.Mercury.Interop.AffinityActionInfo ScienceMode;
	}
}

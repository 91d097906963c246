// Stand-in for the game's interop type RequestControlBannerSocietyTooltip.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestControlBannerSocietyTooltip : Request
	{
		public int CultureIndex;

		public int NumberOfTerritoriesUnderInfluence;
	}
}

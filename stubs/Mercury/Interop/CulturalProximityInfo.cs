// Stand-in for the game's interop type CulturalProximityInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct CulturalProximityInfo
	{
		public Cyrotor.StaticString CulturalProximityDefinitionName;

		public Cyrotor.FixedPoint Value;
	}
}

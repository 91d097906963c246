// Stand-in for the game's interop type InfluenceStrength.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct InfluenceStrength
	{
		public int BeliefIndex;

		public Cyrotor.FixedPoint Value;

	}
}

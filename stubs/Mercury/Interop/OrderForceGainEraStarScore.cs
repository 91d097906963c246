// Stand-in for the game's interop type OrderForceGainEraStarScore.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderForceGainEraStarScore : Order
	{
		public Cyrotor.StaticString EraStarDefinitionName;
	}
}

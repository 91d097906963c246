// Stand-in for the game's FixedPoint: members called by the client.
using System;
using System.Collections.Generic;

namespace Cyrotor
{
	public partial struct FixedPoint
	{
		public float ToFloat()
		{
			return (float)this;
		}
	}
}

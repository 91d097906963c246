// Stand-in for the game's simulation type Damage.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Simulation
{
	public partial struct Damage
	{
		public Cyrotor.FixedPoint MaximumDamage;

		public Cyrotor.FixedPoint MinimumDamage;
	}
}

// Stand-in for the game's simulation type Damage.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Simulation
{
	public partial struct Damage
	{
		public Cyrotor.Mercury.FixedPoint MaximumDamage;

		public Cyrotor.Mercury.FixedPoint MinimumDamage;

	}
}

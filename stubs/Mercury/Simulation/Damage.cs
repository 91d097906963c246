// Stand-in for the game's simulation type Damage.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Simulation
{
	public partial struct Damage
	{
		public Cyrotor.FixedPoint MaximumDamage;

		public Cyrotor.FixedPoint MinimumDamage;

		public static Damage operator +(Damage left, Damage right)
		{
			Damage result = default(Damage);
			result.MaximumDamage = left.MaximumDamage + right.MaximumDamage;
			result.MinimumDamage = left.MinimumDamage + right.MinimumDamage;
			return result;
		}
	}
}

// Stand-in for the game's interop type UnitPropertiesEvaluation.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct UnitPropertiesEvaluation
	{
		public void Add(Cyrotor.Mercury.Interop.DescriptorEvaluation arg0)
		{
		}

		public Cyrotor.FixedPoint AttackRange;

		public Cyrotor.FixedPoint BaseStrength;

		public void Clear()
		{
		}

		public Cyrotor.FixedPoint CombatStrength;

		public Cyrotor.FixedPoint HealthRatio;

		public Cyrotor.FixedPoint HealthRegen;

		public Cyrotor.FixedPoint HitPoints;

		public bool IsNaval;

		public Cyrotor.FixedPoint LandSpeed;

		public Cyrotor.FixedPoint NavalSpeed;

		public static Cyrotor.StaticString[][] PropertyNamesByProperty;

		public Cyrotor.FixedPoint UnitUpkeep;

		public Cyrotor.FixedPoint[] Values;

		public Cyrotor.FixedPoint Veterancy;
	}
}

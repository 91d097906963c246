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

		public Cyrotor.Mercury.FixedPoint AttackRange;

		public object BaseStrength;

		public void Clear()
		{
		}

		public object CombatStrength;

		public Cyrotor.Mercury.FixedPoint HealthRatio;

		public Cyrotor.Mercury.FixedPoint HealthRegen;

		public Cyrotor.Mercury.FixedPoint HitPoints;

		public bool IsNaval;

		public object LandSpeed;

		public object NavalSpeed;

		public static Cyrotor.StaticString[] PropertyNamesByProperty;

		public Cyrotor.Mercury.FixedPoint UnitUpkeep;

		public Cyrotor.Mercury.FixedPoint[] Values;

		public Cyrotor.Mercury.FixedPoint Veterancy;

	}
}

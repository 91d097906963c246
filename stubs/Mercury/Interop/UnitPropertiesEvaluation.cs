// Stand-in for the game's interop type UnitPropertiesEvaluation: the simulation's unit property table, one value for each unit property (its names, the first one first).
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct UnitPropertiesEvaluation
	{
		public static Cyrotor.StaticString[][] PropertyNamesByProperty = new[]
		{
			new Cyrotor.StaticString[] { "HitPoints", "Hitpoints" },
			new Cyrotor.StaticString[] { "HealthRatio" },
			new Cyrotor.StaticString[] { "HealthRegen" },
			new Cyrotor.StaticString[] { "BaseStrength" },
			new Cyrotor.StaticString[] { "CombatStrength" },
			new Cyrotor.StaticString[] { "AttackRange" },
			new Cyrotor.StaticString[] { "LandSpeed" },
			new Cyrotor.StaticString[] { "NavalSpeed" },
			new Cyrotor.StaticString[] { "MovementRatio" },
			new Cyrotor.StaticString[] { "Veterancy" },
			new Cyrotor.StaticString[] { "UnitUpkeep", "Upkeep" },
			new Cyrotor.StaticString[] { "HealCost" },
			new Cyrotor.StaticString[] { "UpgradeCost" },
		};

		public Cyrotor.FixedPoint[] Values;

		public bool IsNaval;

		public UnitPropertiesEvaluation()
		{
			this.Values = new Cyrotor.FixedPoint[UnitPropertiesEvaluation.PropertyNamesByProperty.Length];
			this.IsNaval = false;
		}

		public Cyrotor.FixedPoint HitPoints => this.Values[0];

		public Cyrotor.FixedPoint HealthRatio => this.Values[1];

		public Cyrotor.FixedPoint HealthRegen => this.Values[2];

		public Cyrotor.FixedPoint BaseStrength => this.Values[3];

		public Cyrotor.FixedPoint CombatStrength => this.Values[4];

		public Cyrotor.FixedPoint AttackRange => this.Values[5];

		public Cyrotor.FixedPoint LandSpeed => this.Values[6];

		public Cyrotor.FixedPoint NavalSpeed => this.Values[7];

		public Cyrotor.FixedPoint Veterancy => this.Values[9];

		public Cyrotor.FixedPoint UnitUpkeep => this.Values[10];

		public void Add(Cyrotor.Mercury.Interop.DescriptorEvaluation arg0)
		{
		}

		public void Clear()
		{
			if (this.Values != null)
			{
				Array.Clear(this.Values, 0, this.Values.Length);
			}
		}
	}
}

// Stand-in for the game's interop type BattleUnitAftermathInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct BattleUnitAftermathInfo
	{
		public int EmpireIndex;

		public Cyrotor.Mercury.Interop.EntityNameInfo EntityName;

		public Cyrotor.FixedPoint HealthRatioAfter;

		public Cyrotor.FixedPoint HealthRatioBefore;

		public bool IsDead;

		public Cyrotor.StaticString UnitDefinitionName;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID UnitGUID;

		public int VeterancyLevelAfter;

		public int VeterancyLevelBefore;
	}
}

// Stand-in for the game's interop type BattleExternalSupport.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct BattleExternalSupport
	{
		public Cyrotor.Mercury.Interop.SquadronActionInfo AirStrikeAction;

		public Cyrotor.Mercury.Interop.ArmyActionInfo BombardAction;

		public Cyrotor.FixedPoint CombatStrength;

		public int EmpireIndex;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID EntityGuid;

		public string EntityName;

		public int GetUnitIndex(object arg0)
		{
			return default(int);
		}

		public bool IsValidForEmpire(int arg0)
		{
			return default(bool);
		}

		public Cyrotor.Mercury.Interop.SquadronActionInfo MissileStrikeAction;

		public int TileIndex;

		public int UnitCount;

		public Cyrotor.Mercury.Interop.BattleExternalUnit[] Units;

		public Cyrotor.FixedPoint Upkeep;
	}
}

// Stand-in for the game's interop type ParticipantAftermathInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct ParticipantAftermathInfo
	{
		public Cyrotor.Mercury.Interop.BattleUnitAftermathInfo[] BattleUnitAftermathInfos;

		public object CombatStrengthAfterBattle;

		public int EmpireIndex;

		public object EntityName;

		public Cyrotor.Mercury.FixedPoint GetNumberOfAliveUnits()
		{
			return default(Cyrotor.Mercury.FixedPoint);
		}

		public bool IsDead;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID ParticipantGUID;

		public object ParticipantRole;

		public object Upkeep;

	}
}

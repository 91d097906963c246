// Stand-in for the game's interop type ParticipantAftermathInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct ParticipantAftermathInfo
	{
		public Cyrotor.Mercury.Simulation.ArmyFlags ArmyFlags;

		public Cyrotor.Mercury.Interop.BattleUnitAftermathInfo[] BattleUnitAftermathInfos;

		public Cyrotor.FixedPoint CombatStrengthAfterBattle;

		public int EmpireIndex;

		public int EntityName;

		public Cyrotor.FixedPoint GetNumberOfAliveUnits()
		{
			return default(Cyrotor.FixedPoint);
		}

		public bool IsDead;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID ParticipantGUID;

		public Cyrotor.Mercury.Simulation.ParticipantRole ParticipantRole;

		public Cyrotor.FixedPoint Upkeep;
	}
}

// Stand-in for the game's interop type SquadronCursorSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class SquadronCursorSnapshot : Snapshot<SquadronCursorSnapshot.Data>
	{
		public partial class Data
		{
			public object CombatStrength;

			public int EmpireIndex;

			public Cyrotor.Mercury.Simulation.SimulationEntityGUID EntityGUID;

			public object EntityName;

			public Cyrotor.Mercury.Interop.SquadronActionInfo GetActionInfo(Cyrotor.Mercury.Interop.SquadronActionType arg0)
		{
			return default(Cyrotor.Mercury.Interop.SquadronActionInfo);
		}

			public int IndexOfUnitInfo(object arg0)
		{
			return default(int);
		}

			public object MovementRatio;

			public int NumberOfUnits;

			public Cyrotor.Mercury.Interop.SquadronActionInfo[] SquadronActions;

			public Cyrotor.Mercury.Interop.EntityStatusSummary StatusSummary;

			public int TileIndex;

			public Cyrotor.Mercury.Interop.UnitInfo[] UnitInfo;

			public Cyrotor.Mercury.Simulation.SquadronState[] UnitState;

			public object Upkeep;

		}

		public static object ActivationFlags;

	}
}

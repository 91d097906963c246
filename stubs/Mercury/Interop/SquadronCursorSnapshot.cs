// Stand-in for the game's interop type SquadronCursorSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class SquadronCursorSnapshot : Snapshot<SquadronCursorSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public Cyrotor.FixedPoint CombatStrength;

			public int EmpireIndex;

			public Cyrotor.Mercury.Simulation.SimulationEntityGUID EntityGUID;

			public Cyrotor.Mercury.Interop.EntityNameInfo EntityName;

			public ref Cyrotor.Mercury.Interop.SquadronActionInfo GetActionInfo(Cyrotor.Mercury.Interop.SquadronActionType arg0)
		{
			return ref this.SquadronActions[(int)arg0];
		}

			public int IndexOfUnitInfo(object arg0)
		{
			return default(int);
		}

			public Cyrotor.FixedPoint MovementRatio;

			public int NumberOfUnits;

			public Cyrotor.Mercury.Interop.SquadronActionInfo[] SquadronActions;

			public Cyrotor.Mercury.Interop.EntityStatusSummary StatusSummary;

			public int SquadronInfoIndex;

			public int TileIndex;

			public Cyrotor.Mercury.Interop.UnitInfo[] UnitInfo;

			public Cyrotor.Mercury.Simulation.SquadronState[] UnitState;

			public Cyrotor.FixedPoint Upkeep;
		}

		public bool IsActive(object arg0)
		{
			return default(bool);
		}

		public void Start(Cyrotor.Mercury.Simulation.SimulationEntityGUID arg0, Cyrotor.Mercury.Simulation.SimulationEntityGUID[] arg1, int arg2, Cyrotor.Mercury.Interop.SquadronCursorSnapshot.ActivationFlags arg3)
		{
			this.Start();
		}

		public void Stop(object arg0)
		{
			this.Stop();
		}


		[Flags]
		public enum ActivationFlags
		{
			None = 0,
			ActivatedInSquadron = 1 << 0,
			All = 1 << 1,
			AutoSelect = 1 << 2,
			BulkSelect = 1 << 3,
			Default = 1 << 4,
			DoNotResetState = 1 << 5,
			Players = 1 << 6,
			Unique = 1 << 7,
		}
	}
}

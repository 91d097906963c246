// Stand-in for the game's interop type BattleExternalSupportCursorSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class BattleExternalSupportCursorSnapshot : Snapshot<BattleExternalSupportCursorSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public Cyrotor.Mercury.Interop.ArmyActionFailureFlags[] ArmyActionFailureFlags;

			public Cyrotor.Mercury.Simulation.SimulationEntityGUID SelectedUnitCollectionGuid;

			public Cyrotor.Mercury.Interop.SquadronActionFailureFlags[] SquadronActionFailureFlags;

			public Cyrotor.Mercury.Interop.DamageActionType SupportType;

			public int[] TargetableTileIndexes;

			public int TargetableTilesCount;
		}

		public void Start(Cyrotor.Mercury.Simulation.SimulationEntityGUID arg0, Cyrotor.Mercury.Simulation.SimulationEntityGUID arg1)
		{
			this.Start();
		}
	}
}

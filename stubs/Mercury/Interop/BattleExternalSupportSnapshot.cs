// Stand-in for the game's interop type BattleExternalSupportSnapshot: its presentation data is a field (the UI takes it by reference), set with the snapshot's.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class BattleExternalSupportSnapshot : Snapshot<BattleExternalSupportSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public int AirSupportCount;

			public Cyrotor.Mercury.Interop.BattleExternalSupport[] AirSupports;

			public int ArmySupportCount;

			public Cyrotor.Mercury.Interop.BattleExternalSupport[] ArmySupports;

			public Cyrotor.Mercury.Simulation.SimulationEntityGUID BattleGuid;

			public int GetBattleExternalAirSupportIndex(object arg0)
		{
			return default(int);
		}

			public int GetBattleExternalArmySupportIndex(object arg0)
		{
			return default(int);
		}

			public Cyrotor.Mercury.Simulation.SimulationEntityGUID SelectedCollectionGUID;

			public int SelectedUnitCount;

			public Cyrotor.Mercury.Simulation.SimulationEntityGUID[] SelectedUnitGuids;

			public void TryGetSelectedExternalSupport(ref Cyrotor.Mercury.Interop.BattleExternalSupport arg0)
		{
		}
		}

		public new Cyrotor.Mercury.Interop.BattleExternalSupportSnapshot.Data PresentationData = new Cyrotor.Mercury.Interop.BattleExternalSupportSnapshot.Data();

		public new void SetPresentationData(Cyrotor.Mercury.Interop.BattleExternalSupportSnapshot.Data data)
		{
			this.PresentationData = data;
			base.SetPresentationData(data);
		}

		public void SelectUnit(Cyrotor.Mercury.Simulation.SimulationEntityGUID arg0, Cyrotor.Mercury.Simulation.SimulationEntityGUID arg1)
		{
		}

		public void Start(Cyrotor.Mercury.Simulation.SimulationEntityGUID arg0, bool arg1)
		{
			this.Start();
		}

		public void UnselectAllUnits()
		{
		}

		public void UnselectUnit(Cyrotor.Mercury.Simulation.SimulationEntityGUID arg0, Cyrotor.Mercury.Simulation.SimulationEntityGUID arg1)
		{
		}
	}
}

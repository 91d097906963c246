// Stand-in for the game's interop type ConstructiblePlacementCursorSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class ConstructiblePlacementCursorSnapshot<T> : Snapshot<ConstructiblePlacementCursorSnapshot<T>.Data> where T : BasePlacementEvaluation
	{
		public partial class Data : Snapshot.Data
		{
			public Cyrotor.StaticString ContructibleDefinitionName;

			public Cyrotor.Mercury.WorldPosition CurrentConstructiblePosition;

			public Cyrotor.Mercury.Simulation.SimulationEntityGUID EntityGUID;

			public T PlacementEvaluation;
		}

		public void UpdateDistrictPosition(Cyrotor.Mercury.WorldPosition arg0)
		{
		}
	}
}

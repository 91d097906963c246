// Stand-in for the game's interop type ScenarioEditionDiplomacySnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class ScenarioEditionDiplomacySnapshot : Snapshot<ScenarioEditionDiplomacySnapshot.Data>
	{
		public struct DiplomaticRelationInfo
		{
			public Cyrotor.Mercury.Data.Simulation.DiplomaticStateType DiplomaticStateType;

			public int LiegeEmpireIndex;
		}

		public partial class Data : Snapshot.Data
		{
			public Cyrotor.Mercury.Interop.ScenarioEditionDiplomacySnapshot.DiplomaticRelationInfo[] DiplomaticRelationInfos;
		}

		public void Start(int arg0)
		{
			this.Start();
		}
	}
}

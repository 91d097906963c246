// Stand-in for the game's interop type ScenarioEditionDiplomacySnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class ScenarioEditionDiplomacySnapshot : Snapshot<ScenarioEditionDiplomacySnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public object DiplomaticRelationInfos;
		}

		public void Start(int arg0)
		{
			this.Start();
		}
	}
}

// Stand-in for the game's interop type ScenarioEditionTechnologySnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class ScenarioEditionTechnologySnapshot : Snapshot<ScenarioEditionTechnologySnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public int EmpireIndex;

			public int GetTechnologyIndex(Cyrotor.StaticString arg0)
		{
			return default(int);
		}

			public Cyrotor.Mercury.Interop.TechnologyInfo[] TechnologyInfo;
		}

		public void Start(int arg0)
		{
			this.Start();
		}
	}
}

// Stand-in for the game's interop type ScenarioSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class ScenarioSnapshot : Snapshot<ScenarioSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public bool IsEditingScenario;

			public Cyrotor.StaticString ScenarioDefinitionName;
		}
	}
}

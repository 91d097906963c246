// Stand-in for the game's interop type LootInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct LootInfo
	{
		public int EmpireIndex;

		public string Localization;

		public object SimulationEventEffect;
	}
}

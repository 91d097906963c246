// Stand-in for the game's simulation type BattleSpoils.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury
{
	public partial struct BattleSpoils
	{
		public string Fame;

		public string Food;

		public bool HasAnySpoilsOfWar;

		public string Money;

		public string Science;
	}
}

// Stand-in for the game's interop type BattleSpoils.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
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

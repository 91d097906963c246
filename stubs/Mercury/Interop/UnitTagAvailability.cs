// Stand-in for the game's interop type UnitTagAvailability: each name the code gives an army's invisibility that is available (0: none).
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class UnitTagAvailability
	{
		public static int Always = 1;

		public static int Available = 1;

		public static int Cloaked = 1;

		public static int Empowered = 1;

		public static int Hidden = 1;
	}
}

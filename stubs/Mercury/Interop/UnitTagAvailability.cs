// Stand-in for the game's interop type UnitTagAvailability.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class UnitTagAvailability
	{
		public static object Always;

		public static int Available;

		public static int Cloaked;

		public static int Empowered;

		public static int Hidden;
	}
}

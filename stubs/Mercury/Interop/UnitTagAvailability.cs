// Stand-in for the game's interop type UnitTagAvailability.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class UnitTagAvailability
	{
		public static object Always;

		public static object Available;

		public static object Cloaked;

		public static object Empowered;

		public static object Hidden;

	}
}

// Stand-in for the game's simulation type GodMode.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Sandbox
{
	public static partial class GodMode
	{
		public static bool Enabled;

	}
}

// Stand-in for the game's interop type VersionFlags.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public static class VersionFlags
	{
		public const Cyrotor.Framework.Accessibility Release = Cyrotor.Framework.Accessibility.Release;
	}
}

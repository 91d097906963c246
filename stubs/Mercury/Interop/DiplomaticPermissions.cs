// Stand-in for the game's interop permissions that a minor faction grants a major empire.
using System;

namespace Cyrotor.Mercury.Interop
{
	[Flags]
	public enum DiplomaticPermissions
	{
		None = 0,
		Trade = 1 << 0,
	}
}

// Stand-in for the game's simulation type SandboxRole.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Sandbox
{
	public enum SandboxRole
	{
		Client = 0,
		Host = 1,
		PrimaryServer = 2,
	}
}

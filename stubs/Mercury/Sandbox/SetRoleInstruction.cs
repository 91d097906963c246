// Stand-in for the game's simulation type SetRoleInstruction.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Sandbox
{
	public partial class SetRoleInstruction : Cyrotor.Mercury.Sandbox.SandboxInstruction
	{
		public SetRoleInstruction()
		{
		}

		public SetRoleInstruction(Cyrotor.Mercury.Sandbox.SandboxRole arg0)
		{
		}
	}
}

// Stand-in for the game's simulation type PlayerLeftInstruction.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Sandbox
{
	public partial class PlayerLeftInstruction : Cyrotor.Mercury.Sandbox.SandboxInstruction
	{
		public PlayerLeftInstruction()
		{
		}

		public PlayerLeftInstruction(Cyrotor.Framework.Networking.NetworkIdentifier networkIdentifier)
		{
		}
	}
}

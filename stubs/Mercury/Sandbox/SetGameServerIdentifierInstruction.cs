// Stand-in for the game's simulation type SetGameServerIdentifierInstruction.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Sandbox
{
	public partial class SetGameServerIdentifierInstruction : Cyrotor.Mercury.Sandbox.SandboxInstruction
	{
		public SetGameServerIdentifierInstruction()
		{
		}

		public SetGameServerIdentifierInstruction(Cyrotor.Framework.Networking.NetworkIdentifier gameServerIdentifier)
		{
		}
	}
}

// Stand-in for the game's simulation type PlayerJoinedInstruction.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Sandbox
{
	public partial class PlayerJoinedInstruction : Cyrotor.Mercury.Sandbox.SandboxInstruction
	{
		public PlayerJoinedInstruction()
		{
		}

		public PlayerJoinedInstruction(int index, Cyrotor.Framework.Networking.NetworkIdentifier networkIdentifier, Cyrotor.Framework.DigitalDistribution.UserCredentials userCredentials, string userName, bool arg4, bool hotJoin)
		{
		}
	}
}

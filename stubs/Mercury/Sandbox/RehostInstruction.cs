// Stand-in for the game's simulation type RehostInstruction.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Sandbox
{
	public partial class RehostInstruction : Cyrotor.Mercury.Sandbox.SandboxInstruction
	{
		public RehostAsyncOperation AsyncOperation = new RehostAsyncOperation();

		public class RehostAsyncOperation : Cyrotor.AsyncOperation
		{
			public Cyrotor.Framework.Networking.NetworkIdentifier NewHostNetworkIdentifier;
		}
	}
}

// Stand-in for the game's interop type RemoteSandboxReplicatedData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct RemoteSandboxReplicatedData
	{
		public Cyrotor.Framework.Networking.NetworkIdentifier NetworkIdentifier;

		public System.Type SandboxStateType;
	}
}

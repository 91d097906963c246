// Stand-in for the game's interop type RemoteSandboxLocalData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RemoteSandboxLocalData
	{
		public int Identifier;

		public int LastProcessedOrderSerial;

		public System.Type SandboxStateType;
	}
}

// Stand-in for the game's interop type SandboxSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class SandboxSnapshot : Snapshot<SandboxSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public string CurrentSandboxStateName;

			public int Frame;

			public Cyrotor.Framework.Networking.NetworkIdentifier GameServerIdentifier;

			public int LastOrderInAutoSaveSerial;

			public int LastOrderSerial;

			public Cyrotor.Mercury.Sandbox.NetworkSynchronizationStatus NetworkSynchronizationStatus;

			public Cyrotor.Mercury.Interop.RemoteSandboxLocalData[] RemoteSandboxLocalData;

			public int RemoteSandboxLocalDataCount;

			public Cyrotor.Mercury.Interop.RemoteSandboxReplicatedData[] RemoteSandboxReplicatedData;

			public int RemoteSandboxReplicatedDataCount;
		}
	}
}

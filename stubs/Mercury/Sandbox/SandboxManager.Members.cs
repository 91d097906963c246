// Stand-in for the game's SandboxManager: members called by the client.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Sandbox
{
	public static partial class SandboxManager
	{
		public static bool BreakOnNetworkDesynchronization;

		public static bool DropReceivedOrders;

		public static bool IsStarted;

		public static System.Exception LastException;

		public static event System.Action<string> Progress;

		public static void RaiseTicketsFromCallingThread()
		{
		}

		public static void RaiseTicketsFromCallingThread(bool arg0)
		{
		}

		public static Cyrotor.AsyncOperation Shutdown()
		{
			SandboxManager.IsStarted = false;
			return Cyrotor.AsyncOperation.Completed();
		}

		public static Cyrotor.AsyncOperation Start(Cyrotor.Mercury.Sandbox.SandboxThreadStartSettings arg0)
		{
			SandboxManager.IsStarted = true;
			return Cyrotor.AsyncOperation.Completed();
		}

		public static bool TryHotJoin(Cyrotor.Framework.Networking.NetworkIdentifier[] arg0, out Cyrotor.Framework.Storage.StorageContainerInfo arg1)
		{
			arg1 = default(Cyrotor.Framework.Storage.StorageContainerInfo);
			return default(bool);
		}
	}
}

// Stand-in for the game's SandboxManager: members called by the client.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Sandbox
{
	public static partial class SandboxManager
	{
		public static bool BreakOnNetworkDesynchronization;

		public static object DropReceivedOrders;

		public static bool IsStarted;

		public static object LastException;

		public static event System.Action<string> Progress;

		public static void RaiseTicketsFromCallingThread(bool arg0)
		{
		}

		public static object Shutdown()
		{
			return default(object);
		}

		public static object Start(Cyrotor.Mercury.Sandbox.SandboxThreadStartSettings arg0)
		{
			return default(object);
		}

		public static bool TryHotJoin(System.Delegate arg0, out object arg1)
		{
			arg1 = default(object);
			return default(bool);
		}

	}
}

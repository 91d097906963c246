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

		public static Cyrotor.Mercury.Sandbox.SandboxThreadStartSettings StartSettings;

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
			SandboxManager.NewSnapshots();
			return Cyrotor.AsyncOperation.Completed();
		}

		public static Cyrotor.AsyncOperation Start(Cyrotor.Mercury.Sandbox.SandboxThreadStartSettings arg0)
		{
			SandboxManager.StartSettings = arg0;
			SandboxManager.NewSnapshots();
			Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.Start();
			SandboxManager.IsStarted = true;
			return Cyrotor.AsyncOperation.Completed();
		}

		// A started or stopped sandbox presents its own snapshots: none keeps the data or the handlers of a former game; a
		// started one runs its game snapshot. The requests of a former game go with it, unanswered.
		private static void NewSnapshots()
		{
			SandboxManager.PostedRequests.Clear();
			SandboxManager.RequestTickets.Clear();
			foreach (System.Reflection.FieldInfo field in typeof(Cyrotor.Mercury.Interop.Snapshots).GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public))
			{
				if (typeof(Cyrotor.Mercury.Interop.Snapshot).IsAssignableFrom(field.FieldType))
				{
					field.SetValue(null, Activator.CreateInstance(field.FieldType));
				}
			}
		}

		public static bool TryHotJoin(Cyrotor.Framework.Networking.NetworkIdentifier[] arg0, out Cyrotor.Framework.Storage.StorageContainerInfo arg1)
		{
			arg1 = default(Cyrotor.Framework.Storage.StorageContainerInfo);
			return default(bool);
		}
	}
}

// Stand-in for the game's PostOrderTicket: members called by the client.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Sandbox
{
	public partial class PostOrderTicket
	{
		public object Cancel()
		{
			return default(object);
		}

		public object DoWaitForCompletion()
		{
			return default(object);
		}

		public bool IsDone;

		public bool IsSuccessful;

		public Cyrotor.Mercury.Interop.PostOrderResponse Result;

		public Cyrotor.AsyncStatus Status;

		public object UponCancel(System.Action arg0)
		{
			return default(object);
		}

		public void UponException(System.Action<System.Exception> arg0)
		{
		}

	}
}

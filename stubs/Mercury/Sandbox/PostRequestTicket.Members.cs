// Stand-in for the game's PostRequestTicket: members called by the client.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Sandbox
{
	public partial class PostRequestTicket
	{
		public void Cancel()
		{
		}

		public object DoWaitForCompletion()
		{
			return default(object);
		}

		public bool IsDone;

		public bool IsSuccessful;

		public void UponCancel(System.Action arg0)
		{
		}

		public void UponException(System.Action<System.Exception> arg0)
		{
		}

	}
}

// Stand-in for the framework's coroutine failure event arguments.
using System;

namespace Cyrotor
{
	public class CoroutineExceptionEventArgs : EventArgs
	{
		public CoroutineExceptionEventArgs(Exception exception)
		{
			this.Exception = exception;
		}

		public Exception Exception { get; }
	}
}

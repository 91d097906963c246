// Stand-in for the framework's error raised when a session cannot be opened.
using System;

namespace Cyrotor.Framework.Session
{
	public class SessionOpenException : Exception
	{
		public SessionOpenException(string message) : base(message)
		{
		}
	}
}

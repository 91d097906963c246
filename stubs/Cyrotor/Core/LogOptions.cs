// Stand-in for the framework's options of a logged message.
using System;

namespace Cyrotor
{
	[Flags]
	public enum LogOptions
	{
		None = 0
	}
}

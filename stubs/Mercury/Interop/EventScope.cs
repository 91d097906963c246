// Stand-in for the game's interop type EventScope.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum EventScope
	{
	}
}

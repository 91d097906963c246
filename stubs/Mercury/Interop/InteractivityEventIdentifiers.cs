// Stand-in for the game's interop type InteractivityEventIdentifiers.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum InteractivityEventIdentifiers
	{
	}
}

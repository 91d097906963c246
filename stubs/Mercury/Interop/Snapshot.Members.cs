// Stand-in for the game's Snapshot: members called by the client.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public abstract partial class Snapshot
	{
	}
}

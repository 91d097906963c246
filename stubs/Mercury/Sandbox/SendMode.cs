// Stand-in for the game's simulation type SendMode.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Sandbox
{
	public enum SendMode
	{
		Reliable = 0,
	}
}

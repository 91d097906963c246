// Stand-in for the game's simulation type FiniteStateChangeAction.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Sandbox
{
	public partial class FiniteStateChangeAction
	{
	}
}

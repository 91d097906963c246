// Stand-in for the game's interop type ArrayWithFrame.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct ArrayWithFrame<T>
	{
	}
}

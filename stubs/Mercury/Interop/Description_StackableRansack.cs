// Stand-in for the game's interop type Description_StackableRansack.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class Description_StackableRansack
	{
	}
}

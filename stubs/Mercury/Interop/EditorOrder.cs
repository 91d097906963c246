// Stand-in for the game's interop type EditorOrder.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrder : Order
	{
	}
}

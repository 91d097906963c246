// Stand-in for the game's interop type ConstructiblePlacementCursorSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class ConstructiblePlacementCursorSnapshot<T>
	{
	}
}

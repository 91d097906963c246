// Stand-in for the game's interop type PlacementEvaluation.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class PlacementEvaluation : BasePlacementEvaluation
	{
	}
}

// Stand-in for the game's interop type BasePlacementEvaluation.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class BasePlacementEvaluation
	{
		public int CurrentPositionIndex;
	}
}

// Stand-in for the game's interop type EraStarCatchupInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct EraStarCatchupInfo
	{
		public Cyrotor.StaticString EraStarCatchupDefinitionName;

		public int Level;

		public Cyrotor.FixedPoint PointsPerTurn;

		public Cyrotor.FixedPoint Score;

		public Cyrotor.FixedPoint Threshold;

		public int[] UnlockTurn;
	}
}

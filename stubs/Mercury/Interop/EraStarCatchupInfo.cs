// Stand-in for the game's interop type EraStarCatchupInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct EraStarCatchupInfo
	{
		public Cyrotor.StaticString EraStarCatchupDefinitionName;

		public int Level;

		public Cyrotor.Mercury.FixedPoint PointsPerTurn;

		public Cyrotor.Mercury.FixedPoint Score;

		public Cyrotor.Mercury.FixedPoint Threshold;

		public int[] UnlockTurn;

	}
}

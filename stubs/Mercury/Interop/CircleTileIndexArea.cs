// Stand-in for the game's interop type CircleTileIndexArea.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class CircleTileIndexArea
	{
		public static void FillWorldPositions(int arg0, int arg1, ref int[] arg2, ref int arg3)
		{
		}
	}
}

// Stand-in for the game's interop type CircleTileIndexArea.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class CircleTileIndexArea
	{
		public static void FillWorldPositions(int arg0, int arg1, ref int[] arg2, ref int arg3)
		{
			arg3 = 0;
			var center = new Cyrotor.Mercury.WorldPosition(arg0);
			for (int tileIndex = 0; tileIndex < Cyrotor.Mercury.WorldPosition.WorldWidth * Cyrotor.Mercury.WorldPosition.WorldHeight; tileIndex++)
			{
				if (center.GetDistance(new Cyrotor.Mercury.WorldPosition(tileIndex)) <= arg1)
				{
					if (arg3 == arg2.Length)
					{
						Array.Resize(ref arg2, (arg3 * 2) + 1);
					}

					arg2[arg3++] = tileIndex;
				}
			}
		}
	}
}

// Stand-in for the game's interop type CustomWorldArea.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class CustomWorldArea
	{
		public void AddTileIndexes(int[] tileIndexes)
		{
			if (tileIndexes == null)
			{
				return;
			}
			for (int index = 0; index < tileIndexes.Length; index++)
			{
				this.Positions.Add(new Cyrotor.Mercury.WorldPosition(tileIndexes[index]));
			}
		}

		public bool Contains(Cyrotor.Mercury.WorldPosition position)
		{
			return this.Positions.Contains(position);
		}

		public List<Cyrotor.Mercury.WorldPosition> Positions = new List<Cyrotor.Mercury.WorldPosition>();
	}
}

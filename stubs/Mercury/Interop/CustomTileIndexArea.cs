// Stand-in for the game's interop type CustomTileIndexArea.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class CustomTileIndexArea
	{
		public int[] TileIndexes = Array.Empty<int>();

		public int TileIndexesCount;

		public void AddRange(int[] tileIndexes)
		{
			if (tileIndexes == null)
			{
				return;
			}

			if (this.TileIndexesCount + tileIndexes.Length > this.TileIndexes.Length)
			{
				Array.Resize(ref this.TileIndexes, this.TileIndexesCount + tileIndexes.Length);
			}

			Array.Copy(tileIndexes, 0, this.TileIndexes, this.TileIndexesCount, tileIndexes.Length);
			this.TileIndexesCount += tileIndexes.Length;
		}

		public void Clear()
		{
			this.TileIndexesCount = 0;
		}
	}
}

// Stand-in for the game's interop type CustomTileIndexArea.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct CustomTileIndexArea
	{
		public void AddRange(object arg0)
		{
		}

		public object Clear()
		{
			return default(object);
		}

		public object[] TileIndexes;

		public int TileIndexesCount;
	}
}

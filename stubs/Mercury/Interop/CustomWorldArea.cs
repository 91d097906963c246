// Stand-in for the game's interop type CustomWorldArea.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class CustomWorldArea
	{
		public void AddTileIndexes(object arg0)
		{
		}

		public bool Contains(Cyrotor.Mercury.WorldPosition arg0)
		{
			return default(bool);
		}

		public Cyrotor.Mercury.WorldPosition[] Positions;
	}
}

// Stand-in for the game's interop type PathCuriosityEditorSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class PathCuriosityEditorSnapshot : Snapshot<PathCuriosityEditorSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public object PathCuriosities;

			public bool TileContainPathCuriosity(int arg0)
		{
			return default(bool);
		}
		}
	}
}

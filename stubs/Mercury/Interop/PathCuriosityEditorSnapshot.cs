// Stand-in for the game's interop type PathCuriosityEditorSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class PathCuriosityEditorSnapshot : Snapshot<PathCuriosityEditorSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public Cyrotor.Mercury.ListOfStruct<Cyrotor.Mercury.Interop.PathCuriosityInfo> PathCuriosities = new Cyrotor.Mercury.ListOfStruct<Cyrotor.Mercury.Interop.PathCuriosityInfo>();

			public bool TileContainPathCuriosity(int arg0)
		{
			return default(bool);
		}
		}
	}
}

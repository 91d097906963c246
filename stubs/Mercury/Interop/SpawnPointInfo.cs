// Stand-in for the game's interop type SpawnPointInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct SpawnPointInfo
	{
		public int AnimalGroupIndex;

		public object BuildingVisualAffinity;

		public int EmpireIndex;

		public int Era;

		public ulong GUID;

		public bool IsAllocated;

		public object OwnerDefinitionName;

		public int PoolAllocationIndex;

		public int TileIndex;

		public object VisualAffinity;

	}
}

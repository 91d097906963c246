// Stand-in for the game's interop type SpawnPointInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct SpawnPointInfo
	{
		public int AnimalGroupIndex;

		public Cyrotor.StaticString BuildingVisualAffinity;

		public Cyrotor.Mercury.Interop.SpawnPointInfo[] Data;

		public int EmpireIndex;

		public int Era;

		public ulong GUID;

		public bool IsAllocated;

		public Cyrotor.StaticString OwnerDefinitionName;

		public int PoolAllocationIndex;

		public int TileIndex;

		public Cyrotor.StaticString VisualAffinity;
	}
}

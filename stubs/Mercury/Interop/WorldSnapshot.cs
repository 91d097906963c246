// Stand-in for the game's interop type WorldSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class WorldSnapshot : Snapshot<WorldSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public Cyrotor.Mercury.Data.World.BiomeDefinition[] BiomeDefinitions;

			public int FindResourceDepositInfoAt(int arg0)
		{
			return default(int);
		}

			public Cyrotor.Mercury.Data.World.NaturalWonderDefinition[] NaturalWonderDefinitions;

			public Cyrotor.Mercury.Data.World.PointOfInterestDefinition[] PointOfInterestDefinitions;

			public Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.ResourceDepositInfo> ResourceDepositInfo;

			public Cyrotor.Mercury.Data.World.TerrainTypeDefinition[] TerrainTypeDefinitions;

			public int WorldHeight;

			public int WorldWidth;

			public bool WorldWrap;
		}
	}
}

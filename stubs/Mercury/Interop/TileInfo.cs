// Stand-in for the game's interop type TileInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct TileInfo
	{
		public byte Biome;

		public static Cyrotor.Mercury.Interop.TileInfo DefaultValue;

		public sbyte Elevation;

		public byte EncodedNaturalWonder;

		public byte GetNaturalWonderDefinitionIndex()
		{
			return default(byte);
		}

		public byte GetNaturalWonderDirection()
		{
			return default(byte);
		}

		public bool HasNaturalWonder()
		{
			return default(bool);
		}

		public bool HasPOI()
		{
			return default(bool);
		}

		public byte HasRidge;

		public bool HasRiver()
		{
			return default(bool);
		}

		public byte LandmarkIndex;

		public byte PointOfInterest;

		public byte RiverDistance;

		public byte RiverDownstream;

		public byte RiverIndex;

		public void SetNaturalWonderData(object arg0, byte arg1, byte arg2)
		{
		}

		public byte TerrainType;

		public short TerritoryIndex;
	}
}

// Stand-in for the game's effects HgFxAnchorData.
namespace Cyrotor.Mercury.Fx
{
	public struct HgFxAnchorData
	{
		public uint Color0;
		public uint Color1;
		public uint Color2;
		public int EncodedCriterionValues0;
		public int EncodedCriterionValues1;
		public int EncodedCriterionValues2;
		public int EncodedCriterionValues3;
		public int EncodedCriterionValues4;
		public int EncodedCriterionValues5;
		public int EncodedCriterionValues6;
		public int EncodedCriterionValues7;
		public int EventIndexAndRenderMode;
		public uint Flags;
		public int FlagsAndRevisionIndex;
		public uint Guard;
		public UnityEngine.Vector3 Position;
		public uint RevisionIndex;
		public UnityEngine.Quaternion Rotation;
		public UnityEngine.Quaternion RotationSpeed;
		public float Tachometer;
		public int TerrainElevationResolverIndex;
		public int TileIndex;
		public UnityEngine.Vector3 TranslationSpeed;

		public static dynamic EncodeEventIndexAndRenderMode(uint arg0, uint arg1)
		{
			return default;
		}

		public static int EncodeFlagsAndRevisionIndex(uint arg0, uint arg1)
		{
			return default;
		}
	}
}

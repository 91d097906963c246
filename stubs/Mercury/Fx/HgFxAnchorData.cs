// Stand-in for the effects system's GPU layout of an effect anchor.
namespace Cyrotor.Mercury.Fx
{
	public struct HgFxAnchorData
	{
		public uint Color0;
		public uint Color1;
		public uint Color2;
		public uint EncodedCriterionValues0;
		public uint EncodedCriterionValues1;
		public uint EncodedCriterionValues2;
		public uint EncodedCriterionValues3;
		public uint EncodedCriterionValues4;
		public uint EncodedCriterionValues5;
		public uint EncodedCriterionValues6;
		public uint EncodedCriterionValues7;
		public uint EventIndexAndRenderMode;
		public uint FlagsAndRevisionIndex;
		public uint Guard;
		public UnityEngine.Vector3 Position;
		public UnityEngine.Quaternion Rotation;
		public UnityEngine.Quaternion RotationSpeed;
		public float Tachometer;
		public uint TerrainElevationResolverIndex;
		public int TileIndex;
		public UnityEngine.Vector3 TranslationSpeed;

		public uint Flags
		{
			get
			{
				return this.FlagsAndRevisionIndex & 0xFF;
			}
			set
			{
				this.FlagsAndRevisionIndex = HgFxAnchorData.EncodeFlagsAndRevisionIndex(value, this.RevisionIndex);
			}
		}

		public uint RevisionIndex
		{
			get
			{
				return this.FlagsAndRevisionIndex >> 8;
			}
			set
			{
				this.FlagsAndRevisionIndex = HgFxAnchorData.EncodeFlagsAndRevisionIndex(this.Flags, value);
			}
		}

		public static uint EncodeEventIndexAndRenderMode(uint eventIndex, uint renderMode)
		{
			return (eventIndex & 0xFFFF) | (renderMode << 16);
		}

		public static uint EncodeFlagsAndRevisionIndex(uint flags, uint revisionIndex)
		{
			return (flags & 0xFF) | (revisionIndex << 8);
		}
	}
}

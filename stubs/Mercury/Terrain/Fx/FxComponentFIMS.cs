// Stand-in for the terrain renderer's effect component that shows tile yields; nothing is drawn, the content set on it is held.
using Cyrotor.Graphics.Fx;

namespace Cyrotor.Mercury.Terrain.Fx
{
	public class FxComponentFIMS : FxComponent
	{
		public struct FIMSIContent
		{
			public static readonly FIMSIContent None = default(FIMSIContent);

			public uint EncodedData1;
			public uint EncodedData2;
			public uint EncodedData3;
			public uint EncodedData4;
		}

		public struct DistrictPlacementFeedback
		{
			public int NextAmount;
			public int PreviousAmount;
			public int IndexInEvolverMaterialInfo;
		}

		public struct DistrictPlacementContent
		{
			public uint TileIndex;
			public float StartTime;
			public DistrictPlacementFeedback Feedback0;
			public DistrictPlacementFeedback Feedback1;
			public DistrictPlacementFeedback Feedback2;
			public DistrictPlacementFeedback Feedback3;
			public DistrictPlacementFeedback Feedback4;
			public DistrictPlacementFeedback Feedback5;
			public DistrictPlacementFeedback Feedback6;
		}

		public const int MaxEncodedFimsValue = 99;
		public const int EncodedFIMSIValueDelta = 1;
		public const int EncodedFIMSIValueOffset1 = 0;
		public const int EncodedFIMSITypeOffset1 = 8;
		public const int EncodedFIMSIValueOffset2 = 16;
		public const int EncodedFIMSITypeOffset2 = 24;

		public FIMSIContent[] TileEncodedContent { get; private set; }

		public DistrictPlacementContent[] DistrictPlacementContents { get; private set; }

		public float Opacity { get; private set; }

		public float OpacityTransitionDuration { get; private set; }

		public void SetTileEncodedContent(FIMSIContent[] content)
		{
			this.TileEncodedContent = content;
		}

		public void SetDistrictPlacementContent(DistrictPlacementContent[] content)
		{
			this.DistrictPlacementContents = content;
		}

		public void SetOpacity(float opacity, float transitionDuration)
		{
			this.Opacity = opacity;
			this.OpacityTransitionDuration = transitionDuration;
		}
	}
}

// Stand-in for the graphics layer's per-feature selection bits and selector.
namespace Cyrotor.Graphics
{
	public struct RenderFeatureFlags : System.IEquatable<RenderFeatureFlags>
	{
		public static readonly RenderFeatureFlags DefaultValue = default(RenderFeatureFlags);

		public uint SelectionFlags0;

		public bool EnabledByRenderFeature(int renderFeatureIndex)
		{
			return renderFeatureIndex >= 0 && renderFeatureIndex < 32 && (this.SelectionFlags0 & (1U << renderFeatureIndex)) != 0U;
		}

		public bool Equals(RenderFeatureFlags other)
		{
			return this.SelectionFlags0 == other.SelectionFlags0;
		}

		public override bool Equals(object obj)
		{
			return obj is RenderFeatureFlags other && this.Equals(other);
		}

		public override int GetHashCode()
		{
			return this.SelectionFlags0.GetHashCode();
		}
	}

	[System.Serializable]
	public struct RenderFeatureSelector
	{
		public static readonly RenderFeatureSelector DefaultValue = default(RenderFeatureSelector);

		public RenderFeatureFlags RenderFeatureFlags;

		public float EnabledValue;

		public float DisabledValue;
	}
}

// Stand-in for the effects system's set of selected render features, as bits.
namespace Cyrotor.Mercury.Fx
{
	[System.Serializable]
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
			return (int)this.SelectionFlags0;
		}
	}
}

// Stand-in for the effects system's choice of render features an effect follows.
namespace Cyrotor.Mercury.Fx
{
	[System.Serializable]
	public struct RenderFeatureSelector
	{
		public static readonly RenderFeatureSelector DefaultValue = default(RenderFeatureSelector);

		public RenderFeatureFlags Flags;
	}
}

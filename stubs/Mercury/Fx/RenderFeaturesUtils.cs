// Stand-in for the effects system's render feature constants.
namespace Cyrotor.Mercury.Fx
{
	public static class RenderFeaturesUtils
	{
		public const int RenderFeaturesCount = 32;
	}
}

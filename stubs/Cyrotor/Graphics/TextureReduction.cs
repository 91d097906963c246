// Stand-in for the graphics layer's texture resolution levels.
namespace Cyrotor.Graphics
{
	public static class TextureReduction
	{
		public enum ReductionLevel
		{
			FullRes = 0,
			MidRes = 1,
			QuarterRes = 2,
		}
	}
}

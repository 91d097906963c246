// Stand-in for the game's formatting helpers of fixed point values.
namespace Cyrotor.Mercury
{
	public static class FixedPointExtension
	{
		public static string Format(Cyrotor.FixedPoint value)
		{
			return value.Format();
		}

		public static string Format(Cyrotor.FixedPoint value, int maximumDecimalPoints, bool arg2, bool arg3)
		{
			return value.Format(maximumDecimalPoints, arg2, arg3);
		}
	}
}

// Stand-in for the game's formatting helpers of fixed point values.
namespace Cyrotor.Mercury
{
	public static class FixedPointExtension
	{
		public static string Format(Cyrotor.FixedPoint value)
		{
			return value.ToString();
		}

		public static string Format(Cyrotor.FixedPoint value, int maximumDecimalPoints, bool arg2, bool arg3)
		{
			return System.Math.Round((double)value, maximumDecimalPoints).ToString(System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}

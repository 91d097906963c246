// Stand-in for the framework's seeded random helpers.
namespace Cyrotor
{
	public static class RandomHelper
	{
		public static int Next(int seed, int minValue, int maxValue)
		{
			return new System.Random(seed).Next(minValue, maxValue);
		}
	}
}

// Stand-in for the framework's integer hash (Wang's 32-bit hash).
namespace Cyrotor.Tools
{
	public static class WangHash
	{
		public static uint Next(uint seed)
		{
			seed = (seed ^ 61u) ^ (seed >> 16);
			seed *= 9u;
			seed ^= seed >> 4;
			seed *= 0x27d4eb2du;
			seed ^= seed >> 15;
			return seed;
		}
	}
}

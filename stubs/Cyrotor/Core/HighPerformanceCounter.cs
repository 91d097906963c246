// Stand-in for the framework's high resolution timer.
namespace Cyrotor
{
	public static class HighPerformanceCounter
	{
		public static long PerformanceFrequency
		{
			get
			{
				return System.Diagnostics.Stopwatch.Frequency;
			}
		}

		public static bool QueryPerformanceCounter(out long counter)
		{
			counter = System.Diagnostics.Stopwatch.GetTimestamp();
			return true;
		}
	}
}

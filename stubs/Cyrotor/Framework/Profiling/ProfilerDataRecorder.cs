// Stand-in for the framework's profiler data recorder: counts recording requests, records nothing.
namespace Cyrotor.Framework.Profiling
{
	public static class ProfilerDataRecorder
	{
		private static int requestCount;

		public static bool Recording
		{
			get
			{
				return ProfilerDataRecorder.requestCount > 0;
			}
		}

		public static void RequestRecording()
		{
			ProfilerDataRecorder.requestCount++;
		}

		public static void ReleaseRequestRecording()
		{
			if (ProfilerDataRecorder.requestCount > 0)
			{
				ProfilerDataRecorder.requestCount--;
			}
		}

		public static void Update()
		{
		}
	}
}

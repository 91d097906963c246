// Stand-in for the engine's Profiler.
namespace UnityEngine.Profiling
{
	public sealed class Profiler
	{
		public static bool enabled { get; set; }

		/// <summary>
		/// Reports the managed GC heap size, whereas Unity's version reports the native memory
		/// Unity has allocated.
		/// </summary>
		public static long GetTotalAllocatedMemoryLong()
		{
			return System.GC.GetTotalMemory(false);
		}

		public static long GetTotalReservedMemoryLong()
		{
			return System.GC.GetGCMemoryInfo().TotalCommittedBytes;
		}

		public static long GetMonoUsedSizeLong()
		{
			return System.GC.GetTotalMemory(false);
		}

		public static void BeginSample(string name)
		{
		}

		public static void BeginSample(string name, Object targetObject)
		{
		}

		public static void EndSample()
		{
		}
	}
}

// Stand-in for the graphics layer's GPU profiler: hands out sample class identifiers and measures nothing.
namespace Cyrotor.Graphics.Profiling
{
	public static class GPUProfiler
	{
		private static ushort lastSampleClassId;

		public static ushort SampleClassId(string name, object owner)
		{
			GPUProfiler.lastSampleClassId++;
			return GPUProfiler.lastSampleClassId;
		}
	}
}

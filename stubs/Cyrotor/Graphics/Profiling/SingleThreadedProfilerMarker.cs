// Stand-in for the graphics layer's profiler marker; nothing is profiled here.
namespace Cyrotor.Graphics.Profiling
{
	public struct SingleThreadedProfilerMarker
	{
		public SingleThreadedProfilerMarker(string name)
		{
			this.Name = name;
		}

		public string Name { get; private set; }

		public void Begin()
		{
		}

		public void End()
		{
		}
	}
}

// Stand-in for the framework's profiler counters view in the overlay: keeps the watched counter names, draws nothing.
using System.Collections.Generic;

namespace Cyrotor.Framework.Profiling
{
	[System.Serializable]
	public class ProfilerView
	{
		private readonly List<string> watchedCounters = new List<string>();

		public bool Updating { get; set; }

		public void Watch(string counterPath)
		{
			if (!this.watchedCounters.Contains(counterPath))
			{
				this.watchedCounters.Add(counterPath);
			}
		}

		public void OnGUI(float width)
		{
		}
	}
}

// Stand-in for the game's world generator task manager: it keeps what it was prepared with.
using System.Collections.Generic;

namespace Cyrotor.Mercury.WorldGenerator.Generator
{
	public class WorldGeneratorTaskManager
	{
		public List<string> PreparedTasks { get; private set; }

		public WorldGeneratorContext PreparedContext { get; private set; }

		public void Prepare(List<string> tasks, WorldGeneratorContext context)
		{
			this.PreparedTasks = tasks;
			this.PreparedContext = context;
		}
	}
}

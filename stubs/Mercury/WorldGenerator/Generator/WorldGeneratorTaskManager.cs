// Stand-in for the world generator's task manager; it records what it was prepared with.
namespace Cyrotor.Mercury.WorldGenerator.Generator
{
	public class WorldGeneratorTaskManager
	{
		public WorldGeneratorTask[] PreparedTasks { get; private set; }

		public WorldGeneratorContext PreparedContext { get; private set; }

		public void Prepare(WorldGeneratorTask[] tasks, WorldGeneratorContext context)
		{
			this.PreparedTasks = tasks;
			this.PreparedContext = context;
		}
	}
}

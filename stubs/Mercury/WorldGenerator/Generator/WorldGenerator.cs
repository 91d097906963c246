// Stand-in for the world generator: it takes its input, reports that it ran with it and makes up no world.
namespace Cyrotor.Mercury.WorldGenerator.Generator
{
	public class WorldGenerator
	{
		public WorldGeneratorTaskManager TaskManager { get; } = new WorldGeneratorTaskManager();

		public WorldGeneratorTask[] Tasks { get; private set; } = new WorldGeneratorTask[0];

		public WorldGeneratorContext Context { get; private set; }

		public int RunCount { get; private set; }

		public void Setup(WorldGeneratorContext context)
		{
			this.Context = context;
		}

		public void DoTask(WorldGeneratorContext context)
		{
			this.Context = context;
			this.RunCount++;
			if (context.Output == null)
			{
				context.Output = new WorldGeneratorOutput { Input = context.Input };
			}
			Cyrotor.Diagnostics.Log(string.Format("World generator ran with an input of {0} empires; no world is made by this stand-in.", context.Input?.Empires?.Length ?? 0));
		}

		public WorldGeneratorOutput Generate(WorldGeneratorInput input)
		{
			WorldGeneratorContext context = new WorldGeneratorContext { Input = input };
			this.Setup(context);
			this.DoTask(context);
			return context.Output;
		}
	}
}

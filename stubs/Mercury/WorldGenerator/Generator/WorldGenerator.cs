// Stand-in for the game's world generator: it records each run and its input, and makes up no world.
using System.Collections.Generic;

namespace Cyrotor.Mercury.WorldGenerator.Generator
{
	public class WorldGenerator
	{
		public WorldGeneratorTaskManager TaskManager = new WorldGeneratorTaskManager();

		public List<string> Tasks = new List<string>();

		public WorldGeneratorContext Context { get; private set; }

		public WorldGeneratorInput LastInput { get; private set; }

		public int RunCount { get; private set; }

		public void Setup(WorldGeneratorContext context)
		{
			this.Context = context;
		}

		public void DoTask(WorldGeneratorContext context)
		{
			this.Context = context;
			this.LastInput = context?.Input;
			this.RunCount++;
		}

		public WorldGeneratorOutput Generate(WorldGeneratorInput input)
		{
			this.LastInput = input;
			this.RunCount++;
			return new WorldGeneratorOutput { Input = input };
		}
	}
}

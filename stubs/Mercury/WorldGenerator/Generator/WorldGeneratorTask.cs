// Stand-in for a step of the world generator.
namespace Cyrotor.Mercury.WorldGenerator.Generator
{
	public class WorldGeneratorTask
	{
		public string Name;
	}
}

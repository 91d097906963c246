// Stand-in for the world generator's context of a run.
namespace Cyrotor.Mercury.WorldGenerator
{
	public class WorldGeneratorContext
	{
		public WorldGeneratorInput Input;
		public WorldGeneratorOutput Output;
	}
}

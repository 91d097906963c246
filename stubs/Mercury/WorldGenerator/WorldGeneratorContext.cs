// Stand-in for the game's world generator run context.
namespace Cyrotor.Mercury.WorldGenerator
{
	public class WorldGeneratorContext
	{
		public WorldGeneratorInput Input;
	}
}

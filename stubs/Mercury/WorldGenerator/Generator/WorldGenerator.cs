// Stand-in for the game's world generator WorldGenerator.
namespace Cyrotor.Mercury.WorldGenerator.Generator
{
	public class WorldGenerator
	{
	}
}

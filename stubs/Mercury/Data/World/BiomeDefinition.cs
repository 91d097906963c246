// Stand-in for the game's data BiomeDefinition.
namespace Cyrotor.Mercury.Data.World
{
	public class BiomeDefinition
	{
	}
}

// Stand-in for the game's data TileDefinition.
namespace Cyrotor.Mercury.Data.World
{
	public class TileDefinition
	{
	}
}

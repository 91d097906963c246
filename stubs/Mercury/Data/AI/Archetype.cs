// Stand-in for the game's data Archetype.
namespace Cyrotor.Mercury.Data.AI
{
	public class Archetype
	{
	}
}

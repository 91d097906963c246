// Stand-in for the game's AI data Archetype.
namespace Cyrotor.Mercury.Data.AI
{
	public enum Archetype
	{
		None = 0,
	}
}

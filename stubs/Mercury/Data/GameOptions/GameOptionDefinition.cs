// Stand-in for the game's data GameOptionDefinition.
namespace Cyrotor.Mercury.Data.GameOptions
{
	public class GameOptionDefinition
	{
	}
}

// Stand-in for the game's data NaturalWonderDefinition.
namespace Cyrotor.Mercury.Data.World
{
	public class NaturalWonderDefinition
	{
	}
}

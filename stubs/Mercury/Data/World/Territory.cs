// Stand-in for the game's data Territory.
namespace Cyrotor.Mercury.Data.World
{
	public class Territory
	{
	}
}

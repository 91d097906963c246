// Stand-in for the game's Player.
namespace Cyrotor.Mercury.Interop.AI
{
	public class Player
	{
	}
}

// Stand-in for the game's AI Behavior.
namespace Cyrotor.Mercury.AI
{
	public class Behavior
	{
	}
}

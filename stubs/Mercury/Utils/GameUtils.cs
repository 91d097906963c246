// Stand-in for the game's GameUtils.
namespace Cyrotor.Mercury.Utils
{
	public struct GameUtils
	{
	}
}

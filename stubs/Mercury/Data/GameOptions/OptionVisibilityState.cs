// Stand-in for the game's data OptionVisibilityState.
namespace Cyrotor.Mercury.Data.GameOptions
{
	public class OptionVisibilityState
	{
	}
}

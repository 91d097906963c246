// Stand-in for the game's data OptionConstraint.
namespace Cyrotor.Mercury.Data.GameOptions
{
	public class OptionConstraint
	{
	}
}

// Stand-in for the game's data OptionState.
namespace Cyrotor.Mercury.Data.GameOptions
{
	public enum OptionState
	{
		None = 0,
		Null = 1,
		Value = 2,
	}
}

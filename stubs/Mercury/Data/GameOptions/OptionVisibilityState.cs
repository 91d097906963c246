// Stand-in for the game's data OptionVisibilityState.
namespace Cyrotor.Mercury.Data.GameOptions
{
	[System.Flags]
	public enum OptionVisibilityState
	{
		None = 0,
		Hosting = 1 << 0,
	}
}

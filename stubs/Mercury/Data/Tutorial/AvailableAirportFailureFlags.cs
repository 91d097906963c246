// Stand-in for the game's data AvailableAirportFailureFlags.
namespace Cyrotor.Mercury.Data.Tutorial
{
	[System.Flags]
	public enum AvailableAirportFailureFlags
	{
		None = 0,
	}
}

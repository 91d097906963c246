// Stand-in for the game's interop flags FactionStatus.
namespace Cyrotor.Mercury.Interop
{
	[System.Flags]
	public enum FactionStatus
	{
		None = 0,
		Available = 1,
		CurrentFaction = 2,
		Locked = 4,
		LockedPicked = 8,
		DependentOnFoundingCity = 16,
		DependentOnEraStars = 32
	}
}

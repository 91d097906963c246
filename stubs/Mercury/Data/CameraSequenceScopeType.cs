// Stand-in for the game's data CameraSequenceScopeType.
namespace Cyrotor.Mercury.Data
{
	[System.Flags]
	public enum CameraSequenceScopeType
	{
		None = 0,
		Tile = 1 << 0,
		HideDistricts = 1 << 1,
		HideArmy = 1 << 2,
		ShowArmy = 1 << 3,
		IgnoreFogOfWar = 1 << 4,
		Local = 1 << 5,
	}
}

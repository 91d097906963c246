// Stand-in for the game's data CameraSequenceScopeType.
namespace Cyrotor.Mercury.Data
{
	public enum CameraSequenceScopeType
	{
		None = 0,
		Tile = 1,
		HideDistricts = 2,
		HideArmy = 3,
		ShowArmy = 4,
	}
}

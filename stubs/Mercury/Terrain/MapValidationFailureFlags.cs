// Stand-in for the game's terrain renderer MapValidationFailureFlags.
namespace Cyrotor.Mercury.Terrain
{
	[System.Flags]
	public enum MapValidationFailureFlags
	{
		None = 0,
	}
}

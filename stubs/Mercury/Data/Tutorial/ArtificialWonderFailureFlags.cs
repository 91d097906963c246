// Stand-in for the game's data ArtificialWonderFailureFlags.
namespace Cyrotor.Mercury.Data.Tutorial
{
	[System.Flags]
	public enum ArtificialWonderFailureFlags
	{
		None = 0,
		Failed_AlreadyBuildingSimilar = 1 << 0,
		Failed_AlreadyBuildingAnother = 1 << 1,
		Failed_NotEnoughInfluenceStorage = 1 << 2,
		Failed_AlreadyClaimed = 1 << 3,
		Discontinued = 1 << 4,
		NotEnoughCulture = 1 << 5,
	}
}

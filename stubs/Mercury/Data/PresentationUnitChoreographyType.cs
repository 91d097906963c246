// Stand-in for the game's data PresentationUnitChoreographyType.
namespace Cyrotor.Mercury.Data
{
	public enum PresentationUnitChoreographyType
	{
		None = 0,
		Cavalry = 1,
		Ranged = 2,
		Melee = 3,
		Default = 4,
	}
}

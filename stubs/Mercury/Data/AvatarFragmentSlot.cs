// Stand-in for the game's data AvatarFragmentSlot.
namespace Cyrotor.Mercury.Data
{
	public enum AvatarFragmentSlot
	{
		None = 0,
		FaceRigging = 1,
		FaceScar = 2,
		HeadBeard = 3,
		HeadHair = 4,
		HeadRigging = 5,
	}
}

// Stand-in for the game's data AvatarEditorSettingCategory.
namespace Cyrotor.Mercury.Data
{
	public enum AvatarEditorSettingCategory
	{
		None = 0,
		Description = 1,
		Body = 2,
		Personality = 3,
		MorphFace = 4,
		MorphChest = 5,
		MorphLegs = 6,
		MorphGlutes = 7,
		MorphBeard = 8,
		FragmentHair = 9,
		FragmentHeadRigging = 10,
		FragmentFaceRigging = 11,
		FragmentFaceScar = 12,
		FragmentBeard = 13,
		ColorEyes = 14,
		ColorSkin = 15,
		ColorHair = 16,
		ColorExtra = 17,
	}
}

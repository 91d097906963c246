/*
 * Fragment slots numbered 0 to 5 in declaration order; Count is 6, the number of slots before it.
 */
namespace Cyrotor.Mercury.Avatar
{
	public enum AvatarFragmentSlots
	{
		Haircut,
		Brow,
		FaceSkin,
		Makeup,
		FaceScars,
		FaceAge,
		Count
	}
}

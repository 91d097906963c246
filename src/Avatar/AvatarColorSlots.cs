namespace Cyrotor.Mercury.Avatar
{
	/// <summary>
	/// Count is the number of slots, not a slot; add new slots before it.
	/// </summary>
	public enum AvatarColorSlots
	{
		Eye,
		Skin,
		Hairiness,
		Haircut,
		Costume,
		Count,

		// Other names of the slots above, as the avatar editor's colour categories name them.
		Eyes = Eye,
		Hair = Haircut,
		Extra = Costume
	}
}

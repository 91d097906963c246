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
		Count
	}
}

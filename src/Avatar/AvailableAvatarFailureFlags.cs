using System;

namespace Cyrotor.Mercury.Avatar
{
	/// <summary>
	/// Why an avatar preset cannot be picked. None means it is available.
	/// </summary>
	[Flags]
	public enum AvailableAvatarFailureFlags
	{
		None = 0,

		/// <summary>
		/// The preset needs downloadable content that is not installed.
		/// </summary>
		DownloadableContent = 1 << 0,

		/// <summary>
		/// The preset itself is not unlocked by the player's droppables yet.
		/// </summary>
		Locked = 1 << 1,

		/// <summary>
		/// The preset is free, but some of the parts it holds are not unlocked yet.
		/// </summary>
		NotUnlocked = 1 << 2
	}
}

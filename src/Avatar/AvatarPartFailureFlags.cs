using System;

namespace Cyrotor.Mercury.Avatar
{
	/// <summary>
	/// Why an avatar part (body, personality, morph, fragment, colour) cannot be picked in the
	/// avatar editor. None means it is available.
	/// </summary>
	[Flags]
	public enum AvatarPartFailureFlags
	{
		None = 0,

		/// <summary>
		/// The part needs downloadable content that is not installed.
		/// </summary>
		DownloadableContent = 1 << 0,

		/// <summary>
		/// The part is not unlocked by the player's droppables yet.
		/// </summary>
		Locked = 1 << 1,

		/// <summary>
		/// The part does not fit the avatar's current body.
		/// </summary>
		BodyPrerequisite = 1 << 2,

		/// <summary>
		/// The part is not shown in the editor.
		/// </summary>
		Hidden = 1 << 3,

		/// <summary>
		/// The part was set with content that the current install no longer has.
		/// </summary>
		SettingOutdatedForInstall = 1 << 4,

		/// <summary>
		/// The flags that keep a part out of sight.
		/// </summary>
		Visibility = Hidden | SettingOutdatedForInstall
	}
}

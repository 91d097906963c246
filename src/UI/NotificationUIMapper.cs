using Cyrotor.UI;
using Cyrotor.UI.Audio;

namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// The UI mapper of a kind of notification, named after its notification data type: the
	/// title and description (localization keys) of the banner, the long description of the
	/// history panel, and the sounds the banner plays.
	/// </summary>
	public class NotificationUIMapper : UIMapper
	{
		/// <summary>
		/// Localization key of the long description shown in the notification history.
		/// </summary>
		public string LongDescription { get; set; } = string.Empty;

		/// <summary>
		/// Plays the sounds of the notification banner (show, first show, hide).
		/// </summary>
		public AudioController AudioController { get; set; } = new AudioController();
	}
}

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

		/// <summary>
		/// What the immersive window of the notification uses (its width, its sounds); null when
		/// the notification has no immersive window.
		/// </summary>
		public ImmersiveSettings ImmersiveData { get; set; }

		/// <summary>
		/// The settings of the immersive window of a notification.
		/// </summary>
		public class ImmersiveSettings
		{
			/// <summary>
			/// The width of the window.
			/// </summary>
			public float ImmersiveWindowWidth = 510f;

			/// <summary>
			/// Plays the sounds of the window.
			/// </summary>
			public AudioController AudioController = new AudioController();
		}
	}
}

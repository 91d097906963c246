using Cyrotor.UI.Audio;
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// The UI mapper of a mandatory action: whether the player may skip it, and its sounds.
	/// </summary>
	public class MandatoryUIMapper : UIMapper
	{
		/// <summary>
		/// The sounds of an extraordinary mandatory action.
		/// </summary>
		public class ExtraordinaryMandatoryData
		{
			/// <summary>
			/// Plays the sounds of the action.
			/// </summary>
			public AudioController AudioController { get; set; } = new AudioController();
		}

		/// <summary>
		/// Whether the player may end the turn without doing the action.
		/// </summary>
		public bool Skippable { get; set; }

		/// <summary>
		/// Plays the sounds of the action.
		/// </summary>
		public AudioController AudioController { get; set; } = new AudioController();

		/// <summary>
		/// The sounds of an extraordinary action, or null for an ordinary one.
		/// </summary>
		public ExtraordinaryMandatoryData ExtraordinaryData { get; set; }
	}
}

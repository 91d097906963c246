using Cyrotor.UI;

namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// The UI mapper of the background window of a mode: the title of each mode.
	/// </summary>
	public class ModeBackgroundWindowUIMapper : UIMapper
	{
		/// <summary>
		/// The title of one mode.
		/// </summary>
		public class ModeConfig
		{
			/// <summary>
			/// Localization key of the title.
			/// </summary>
			public string Title { get; set; } = string.Empty;
		}

		/// <summary>
		/// The society mode.
		/// </summary>
		public ModeConfig SocietyConfig { get; set; } = new ModeConfig();

		/// <summary>
		/// The religion mode.
		/// </summary>
		public ModeConfig ReligionConfig { get; set; } = new ModeConfig();
	}
}

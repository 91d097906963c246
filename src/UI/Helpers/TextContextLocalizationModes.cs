namespace Cyrotor.Mercury.UI.Helpers
{
	/// <summary>
	/// How a localization in progress is translated.
	/// </summary>
	public enum TextContextLocalizationModes
	{
		/// <summary>
		/// The key's translation, or the default text when the key has none.
		/// </summary>
		Default = 0,
	}
}

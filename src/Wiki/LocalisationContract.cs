namespace Cyrotor.Mercury.Wiki
{
	/// <summary>API's input data.</summary>
	public class LocalisationContract
	{
		// --- Members ---
		/// <summary>Localization key for the current translation.</summary>
		public string LocalizationKey;
		/// <summary>Specified card component used by a specific key.</summary>
		public string Label;
		/// <summary>Language transcribed by the localization key.</summary>
		public string Language;

		// --- Constructors ---
		/// <summary>Constructor for <see cref="LocalisationContract"/>.</summary>
		/// <param name="localizationKey">Localization key for the current translation.</param>
		/// <param name="label">Specified card component used by a specific key.</param>
		/// <param name="language">Language transcribed by the localization key.</param>
		public LocalisationContract(string localizationKey, string label, string language)
		{
			// The key, label and language together identify one translation entry sent to the API.
			LocalizationKey = localizationKey;
			Label = label;
			Language = language;
		}
	}
}

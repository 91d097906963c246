// Stand-in for the framework's localization manager: returns the key with its parameters (or the given default) where no text is loaded.
using System.Collections;
using System.Collections.Generic;

namespace Cyrotor.Framework.Localization
{
	public class LocalizationManager : Manager, ILocalizationService
	{
		private readonly Dictionary<string, string> texts = new Dictionary<string, string>();

		public string CurrentLanguage { get; private set; } = "en";

		public void SetSavedLanguage(string languageCode)
		{
			if (!string.IsNullOrEmpty(languageCode))
			{
				this.CurrentLanguage = languageCode;
				Application.Registry.SetValue("Settings/Language", languageCode);
			}
		}

		public void SetLocalizedString(string key, string text)
		{
			if (!string.IsNullOrEmpty(key))
			{
				this.texts[LocalizationManager.Normalize(key)] = text;
			}
		}

		public string Localize(string key)
		{
			return this.Localize(key, null, null, false);
		}

		public string Localize(string key, params LocalizedStringParameter[] parameters)
		{
			return this.Localize(key, null, parameters, false);
		}

		public string Localize(string key, string defaultValue, params LocalizedStringParameter[] parameters)
		{
			return this.Localize(key, defaultValue, parameters, true);
		}

		public string Localize(string key, string defaultValue, LocalizedStringParameter[] parameters, bool useDefaultValueIfMissing)
		{
			if (string.IsNullOrEmpty(key))
			{
				return defaultValue ?? string.Empty;
			}
			string text;
			if (!this.texts.TryGetValue(LocalizationManager.Normalize(key), out text) && defaultValue == null)
			{
				return parameters == null || parameters.Length == 0 ? key : key + " " + string.Join(" ", parameters);
			}
			text = text ?? defaultValue;
			if (parameters != null && parameters.Length > 0)
			{
				for (int index = 0; index < parameters.Length; index++)
				{
					text = text.Replace("$" + index, parameters[index].ToString()).Replace("{" + index + "}", parameters[index].ToString());
				}
			}
			return text;
		}

		public IEnumerator DoLoadLanguage(string languageCode)
		{
			if (!string.IsNullOrEmpty(languageCode))
			{
				this.CurrentLanguage = languageCode;
			}
			yield break;
		}

		protected override IEnumerator DoBindServices()
		{
			Services.AddService<ILocalizationService>(this);
			yield return base.DoBindServices();
		}

		private static string Normalize(string key)
		{
			return key.StartsWith("%") ? key.Substring(1) : key;
		}
	}
}

// Stand-in for the framework's localization service.
using System.Collections;

namespace Cyrotor.Framework.Localization
{
	public interface ILocalizationService : IService
	{
		string CurrentLanguage { get; }

		string Localize(string key);

		string Localize(string key, params LocalizedStringParameter[] parameters);

		string Localize(string key, string defaultValue, params LocalizedStringParameter[] parameters);

		string Localize(string key, string defaultValue, LocalizedStringParameter[] parameters, bool useDefaultValueIfMissing);

		IEnumerator DoLoadLanguage(string languageCode);
	}
}

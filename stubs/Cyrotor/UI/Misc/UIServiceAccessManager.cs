// Stand-in for the maker's UI access to the localization and audio services.
using Cyrotor.Framework;
using Cyrotor.Framework.Localization;
using Cyrotor.Wwise.Audio;

namespace Cyrotor.UI
{
	public static class UIServiceAccessManager
	{
		public static ILocalizationService LocalizationService
		{
			get
			{
				Services.TryGetService<ILocalizationService>(out ILocalizationService service);
				return service;
			}
		}

		public static IAudioService AudioService
		{
			get
			{
				Services.TryGetService<IAudioService>(out IAudioService service);
				return service;
			}
		}
	}
}

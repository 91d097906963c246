/*
 * Sends audio events through an audio modules service. The service is fetched from the service
 * locator on first use, cached in a static field, and a missing service throws
 * MissingServiceException.
 */
using Cyrotor.Framework;
using Cyrotor.Wwise.Audio;

namespace Cyrotor.Mercury.UI.Helpers
{
	public static class AudioUtils
	{
		private static IAudioModulesService audioModulesService;

		private static IAudioModulesService AudioModulesService
		{
			get
			{
				if ((object)audioModulesService == null)
				{
					audioModulesService = Services.GetService<IAudioModulesService>();
					if ((object)audioModulesService == null)
					{
						throw new MissingServiceException(typeof(IAudioModulesService));
					}
				}
				return audioModulesService;
			}
		}

		public static void SendAudioEvent(StaticString audioEvent, params object[] args)
		{
			// Null or empty args use the argument-less overload.
			if (args != null && args.Length != 0)
			{
				AudioModulesService.SendAudioEvent(audioEvent, args);
			}
			else
			{
				AudioModulesService.SendAudioEvent(audioEvent);
			}
		}
	}
}

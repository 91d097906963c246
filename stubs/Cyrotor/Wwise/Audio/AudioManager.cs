// Stand-in for the audio layer's manager: binds the audio services (a recording stand-in, no audio device) and loads the audio modules below it.
using System.Collections;
using Cyrotor.Framework;

namespace Cyrotor.Wwise.Audio
{
	public class AudioManager : Manager
	{
		private readonly AudioService audioService = new AudioService();

		public AudioService AudioService
		{
			get
			{
				return this.audioService;
			}
		}

		public override IEnumerator DoStart()
		{
			yield return base.DoStart();
			yield return this.audioService.DoLoadAudioModules();
		}

		public override IEnumerator DoShutdown()
		{
			this.audioService.ReleaseAudioModules();
			Services.RemoveService<IMusicService>();
			Services.RemoveService<IBankService>();
			Services.RemoveService<IAudioOptionsService>();
			Services.RemoveService<IAudioManagmentService>();
			Services.RemoveService<IAudioModulesService>();
			Services.RemoveService<IAudioService>();
			yield return base.DoShutdown();
		}

		protected override IEnumerator DoBindServices()
		{
			yield return base.DoBindServices();
			AudioModule[] audioModules = this.GetComponentsInChildren<AudioModule>(true);
			for (int index = 0; index < audioModules.Length; index++)
			{
				this.audioService.RegisterAudioModule(audioModules[index]);
			}
			Services.AddService<IAudioService>(this.audioService);
			Services.AddService<IAudioModulesService>(this.audioService);
			Services.AddService<IAudioManagmentService>(this.audioService);
			Services.AddService<IAudioOptionsService>(this.audioService);
			Services.AddService<IBankService>(this.audioService);
			Services.AddService<IMusicService>(this.audioService);
		}
	}
}

/*
 * Hosts the in-game Presentation. Gaining focus builds it from a prefab under this view and runs
 * its start coroutine while the loading screen is locked. Losing focus shuts it down and destroys
 * it. The presentation field is the only state, and its null check means repeated focus calls
 * neither build a second instance nor shut down twice. The audio modules service is required in
 * both directions and is told when the game is entered and left.
 */
using System.Collections;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Localization;
using Cyrotor.Framework.Presentation;
using Cyrotor.Graphics;
using Cyrotor.Mercury.Audio;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.UI;
using Cyrotor.Wwise.Audio;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
	public class InGameView : View, IView
	{
		public Presentation PresentationPrefab;

		[Cyrotor.Graphics.RenderContext.RenderContext]
		[SerializeField]
		private int renderContext;

		private Presentation presentation;

		public override IEnumerator DoActivate(bool active, params object[] parameters)
		{
			yield return base.DoActivate(active, parameters);
		}

		public override IEnumerator DoFocus(bool focus)
		{
			// The service is checked before either branch, so a missing service throws even when
			// there is nothing to build or tear down.
			IAudioModulesService audioModuleService = Services.GetService<IAudioModulesService>();
			if (audioModuleService == null)
			{
				throw new MissingServiceException(typeof(IAudioModulesService));
			}

			if (focus)
			{
				if (this.presentation == null)
				{
					// The same key must be passed to Unlock below; the two calls bracket the whole
					// build.
					LoadingScreen.Lock("ingameview");

					ILocalizationService localizationService = Services.GetService<ILocalizationService>();
					LoadingScreen.SetTitle("Starting new Presentation");

					Snapshots.Present();

					this.presentation = UnityEngine.Object.Instantiate<Presentation>(PresentationPrefab, this.transform);
					this.presentation.gameObject.SetActive(true);

					// Exceptions raised inside the start coroutine go to the handler, which only
					// logs them, so the code after this still runs and the loading screen is
					// unlocked.
					yield return this.presentation.DoStart(this.Presentation_DoStart_ExceptionHandler);

					Snapshots.Present();
					Diagnostics.Log("Presentation has been presented.");

					audioModuleService.SendAudioEvent(AudioEvents.GameEntered);

					LoadingScreen.Unlock("ingameview");
				}
			}
			else
			{
				if (this.presentation != null)
				{
					// Shutdown finishes before the GameObject is destroyed, so the presentation
					// can still use its components while it cleans up.
					yield return this.presentation.DoShutdown(this.Presentation_DoShutdown_ExceptionHandler);

					UnityEngine.Object.DestroyImmediate(this.presentation.gameObject);
					this.presentation = null;

					audioModuleService.SendAudioEvent(AudioEvents.GameLeft);
				}
			}

			// The base focus step runs last, after the presentation has been built or removed.
			yield return base.DoFocus(focus);
		}

		protected void Update()
		{
		}

		private void Presentation_DoShutdown_ExceptionHandler(object sender, CoroutineExceptionEventArgs e)
		{
			Diagnostics.LogException(e.Exception);
		}

		private void Presentation_DoStart_ExceptionHandler(object sender, CoroutineExceptionEventArgs e)
		{
			Diagnostics.LogException(e.Exception);
		}

	}
}

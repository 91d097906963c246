/*
 * View that instantiates a presentation prefab under its own transform while focused and destroys
 * it when focus is lost. Each focus also unlocks the loading screen under the "outgameview" key,
 * and the first focus sends the out-game audio event unless the dev command-line flag is set. The
 * base DoFocus coroutine is yielded last in both branches, and cancellation requests are always
 * refused.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.Localization;
using Cyrotor.Framework.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.WorldGenerator;
using System.Collections;
using UnityEngine;
using Cyrotor.Wwise.Audio;
using Cyrotor.Mercury.Audio;
using static Cyrotor.Mercury.Application;

namespace Cyrotor.Mercury.Presentation
{
    public class OutGameView : View, IView
    {
        [UnityEngine.SerializeField]
        public GameObject PresentationPrefab;

        [System.NonSerialized]
        private UnityEngine.GameObject instanciedPresentation;

        public override System.Collections.IEnumerator DoFocus(bool focus)
        {
            if (focus)
            {
                // The null check stops repeated focus from creating a second instance.
                if (instanciedPresentation == null)
                {
                    Services.GetService<Cyrotor.Framework.Localization.ILocalizationService>();

                    instanciedPresentation = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(PresentationPrefab, base.transform);
                    instanciedPresentation.SetActive(true);
                }

                LoadingScreen.Unlock("outgameview");

                if (this.firstFocus)
                {
                    var audioModulesService = Services.GetService<IAudioModulesService>();
                    if (audioModulesService == null)
                    {
                        // Throwing here ends the coroutine before firstFocus is cleared, so the
                        // next focus tries the audio path again.
                        throw new Cyrotor.Framework.MissingServiceException(typeof(IAudioModulesService));
                    }

                    if (!Cyrotor.Mercury.Application.CommandLineArguments.OpenDev)
                    {
                        audioModulesService.SendAudioEvent(AudioEvents.OutGameViewStarted);
                    }

                    this.firstFocus = false;
                }
            }
            else
            {
                if (instanciedPresentation != null)
                {
                    // DestroyImmediate removes the object at once instead of at frame end; nulling
                    // the field lets the next focus create a fresh instance.
                    UnityEngine.Object.DestroyImmediate(instanciedPresentation);
                    this.instanciedPresentation = null;
                }
            }
            yield return base.DoFocus(focus);
        }

        bool IView.TryCancel(IView other)
        {
            return false;
        }

        private bool firstFocus = true;
    }
}

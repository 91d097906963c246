/*
 * Plays unit voice lines requested through the UnitVoice audio event. The first request for an
 * audio entity picks a voice set from its provider and caches it, so later lines on that entity
 * reuse the same set. The cache is emptied when a game is entered or left, when the turn changes,
 * and on Release, which lets the next request pick again. All processing is skipped while the
 * gameplay setting for unit voices is off.
 */
#region Using Statements

    using System.Collections;
    using System.Collections.Generic;

    using Cyrotor;
    using Cyrotor.Framework;
    using Cyrotor.Wwise.Audio;
    using Cyrotor.Mercury.Data.Audio;
    using UnityEngine;
    using Cyrotor.Mercury.Game;

#endregion Using Statements

namespace Cyrotor.Mercury.Audio
{
    public class UnitVoiceAudioModule : AudioModule
    {
        #region Fields And Properties


        /// <summary>
        /// Keyed by audio entity GUID. A null pick is cached too, so that entity keeps warning
        /// until the cache is cleared.
        /// </summary>
        private Dictionary<AudioEntityGUID, UnitVoiceSet> unitVoiceSetPerAudioGUID = new Dictionary<AudioEntityGUID, UnitVoiceSet>();

        private IAudioService audioService = null;
        private IGameplaySettingsService gameplaySettingsService = null;


        #endregion Fields And Properties


        #region AudioModule Overrides

        protected override IEnumerator Load(IAudioService audioService)
        {
            this.audioService = audioService;

            // The coroutine waits until the gameplay settings service is bound; the lambda stores
            // it when that happens.
            yield return Services.DoWaitForBindService((IGameplaySettingsService service) => gameplaySettingsService = service);
        }

        protected override void Release()
        {
            unitVoiceSetPerAudioGUID.Clear();

            audioService = null;
            gameplaySettingsService = null;
        }

        protected override void ProcessAudioEvent(StaticString audioEventName, object[] args)
        {
            base.ProcessAudioEvent(audioEventName, args);

            // This early return also skips the cache clearing below, so cached sets survive game
            // and turn changes while voices are off.
            if (!this.gameplaySettingsService.ActivateUnitVoices)
                return;
            if (audioEventName == AudioEvents.UnitVoice)
            {
                // The first argument must be UnitVoiceParameters, otherwise the cast throws.
                var unitVoiceParameters = (UnitVoiceParameters)args[0];
                if (unitVoiceParameters.UnitVoiceProvider == null)
                {
                    Diagnostics.LogWarning("[UnitVoice] No unitVoiceProvider to play {0} on {1}.", unitVoiceParameters.UnitVoiceKey, unitVoiceParameters.AudioEntityGUID);
                    return;
                }

                UnitVoiceSet unitVoiceSet;
                if (!unitVoiceSetPerAudioGUID.TryGetValue(unitVoiceParameters.AudioEntityGUID, out unitVoiceSet))
                {
                    // The voice set is picked with the gender filter only once per entity, until
                    // the cache is cleared.
                    unitVoiceSet = unitVoiceParameters.UnitVoiceProvider.PickUnitVoiceSet(unitVoiceParameters.GenderFilter);
                    unitVoiceSetPerAudioGUID.Add(unitVoiceParameters.AudioEntityGUID, unitVoiceSet);
                }
                if (unitVoiceSet == null)
                {
                    Diagnostics.LogWarning("[UnitVoice] No UnitVoiceSet to play {0} on {1}.", unitVoiceParameters.UnitVoiceKey, unitVoiceParameters.AudioEntityGUID);
                    return;
                }

                var eventHandle = unitVoiceSet.GetAudioEventHandle(unitVoiceParameters.UnitVoiceKey);
                // When the set has no event for this key, nothing plays and nothing is logged.
                if (eventHandle == null)
                    return;

                audioService.PostEvent(eventHandle, unitVoiceParameters.AudioEntityGUID);
            }
            else if (audioEventName == AudioEvents.GameEntered || audioEventName == AudioEvents.GameLeft || audioEventName == AudioEvents.TurnChanged)
            {
                // Clearing here forces a fresh voice pick for every entity afterwards.
                unitVoiceSetPerAudioGUID.Clear();
            }
        }
        #endregion AudioModule Overrides
    }
}

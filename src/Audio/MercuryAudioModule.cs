/*
 * Turns game and UI signals into Wwise states, 2D events and an RTPC: window mixes, video pause,
 * loading mute, ambience, cursor clicks, era, turn and battle focus. Load looks up the module and
 * runtime services, subscribes to runtime and presentation changes, and sets the full-mix state.
 * Release removes those two subscriptions and drops the stored references. ProcessAudioEvent maps
 * recognised audio event names to one state change or event post each. LateUpdate polls zoom, era
 * and turn every frame and pushes only values that changed. The cursor handler is attached when
 * presentation starts and compares each new cursor with the previous one to detect entering,
 * switching and leaving battle focus.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.Runtime;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Wwise.Audio;
using System;
using System.Collections;
using UnityEngine;

namespace Cyrotor.Mercury.Audio {
    public class MercuryAudioModule : AudioModule {
        // Inspector.
        [SerializeField]
        private int transitionDuration = 100;
        [SerializeField]
        private AudioEventHandleReference playEnvironmentZoomLevelAirEvent;
        [SerializeField]
        private AudioGameParameterHandleReference zoomLevelRTPC;
        [SerializeField]
        [Range(float.Epsilon, 0.1f)]
        private float zoomRatioEpsilon = 0.01f;
        [SerializeField]
        private AudioStateHandleReference fullscreenWindowOn;
        [SerializeField]
        private AudioStateHandleReference fullscreenWindowOff;
        [SerializeField]
        private AudioStateHandleReference lightMixState;
        [SerializeField]
        private AudioStateHandleReference fullMixState;
        [SerializeField]
        private AudioEventHandleReference pauseAllEvent;
        [SerializeField]
        private AudioEventHandleReference resumeAllEvent;

        [SerializeField]
        private AudioStateHandleReference lookAtBattleTrueState;
        [SerializeField]
        private AudioStateHandleReference lookAtBattleFalseState;

        [SerializeField]
        private AudioEventHandleReference districtPlacementCursorClick;
        [SerializeField]
        private AudioEventHandleReference moveArmyCursorClick;
        [SerializeField]
        private AudioEventHandleReference cutForestCursorClick;
        [SerializeField]
        private AudioEventHandleReference attackArmyCursorClick;
        [SerializeField]
        private AudioEventHandleReference bombardCursorClick;
        [SerializeField]
        private AudioEventHandleReference ransackCursorClick;
        [SerializeField]
        private AudioEventHandleReference siegeCityCursorClick;
        [SerializeField]
        private AudioEventHandleReference campSettlementCursorClick;
        [SerializeField]
        private AudioEventHandleReference firstCitySettlementCursorClick;
        [SerializeField]
        private AudioEventHandleReference advancedCitySettlementCursorClick;

        /// <summary>
        /// Indexed directly by EraDefinition.EraIndex, so element order must match the era indices.
        /// </summary>
        [SerializeField]
        private AudioStateHandleReference[] eraStates;

        [SerializeField]
        private AudioEventHandleReference muteDuringLoadingEvent;
        [SerializeField]
        private AudioEventHandleReference unmuteDuringLoadingEvent;

        [Header("Custom Events (Debug)")]
        [SerializeField]
        private AudioEventHandleReference customEvent0;
        [SerializeField]
        private AudioEventHandleReference customEvent1;
        [SerializeField]
        private AudioEventHandleReference customEvent2;
        [SerializeField]
        private AudioEventHandleReference customEvent3;
        [SerializeField]
        private AudioEventHandleReference customEvent4;

        /// <summary>
        /// Name of the last era handled in LateUpdate, so each era change is processed once.
        /// </summary>
        private StaticString lastSetEraDefinitionName = StaticString.Empty;
        /// <summary>
        /// Last turn seen from the snapshot; a TurnChanged event is sent only when the snapshot
        /// value differs from it.
        /// </summary>
        private int currentTurn;
        /// <summary>
        /// Cursor before the latest change, used to tell whether a battle report cursor was already
        /// active.
        /// </summary>
        private Presentation.Cursor previousCursor;
        /// <summary>
        /// Last zoom ratio sent to the RTPC, compared against zoomRatioEpsilon.
        /// </summary>
        private float previousZoomRatio;

        /// <summary>
        /// Battle of the most recent battle report cursor; reported with BattleUnfocused when that
        /// cursor is left.
        /// </summary>
        private PresentationBattle focusedBattle;

        /// <summary>
        /// Assigned only when the runtime reports Available and cleared on shutdown; while it is
        /// null, era tracking in LateUpdate is skipped.
        /// </summary>
        private IDatabase<EraDefinition> eraDefinitionDatabase;
        private IAudioService audioService;
        private IAudioModulesService audioModuleService;

        private IRuntimeService runtimeService;

        protected override IEnumerator Load(IAudioService audioService) {
            // Null entries are only logged here; loading continues.
            foreach (var eraState in eraStates)
                Diagnostics.LogIf(eraState == null, $"{GetType().Name} has a null reference in ERA states array field.");

            // LateUpdate treats a non-null audioService as the sign that loading has run.
            this.audioService = audioService;
            audioModuleService = Services.GetService<IAudioModulesService>();
            if (audioModuleService == null)
                throw new MissingServiceException(typeof(IAudioModulesService));
            runtimeService = Services.GetService<IRuntimeService>();
            if (runtimeService == null)
                throw new MissingServiceException(typeof(IRuntimeService));

            // Both subscriptions are removed again in Release.
            runtimeService.RuntimeChange += IRuntimeService_RuntimeChange;
            Presentation.Presentation.PresentationChange += Presentation_OnPresentationChange;

            // Start in the full mix; LightMixWindowLeft returns to this same state.
            this.audioService.SetState(fullMixState.Value);

            yield break;
        }

        protected override void Release() {
            // Unsubscribing comes before runtimeService is cleared because removing the handler
            // needs that reference.
            Presentation.Presentation.PresentationChange -= Presentation_OnPresentationChange;
            runtimeService.RuntimeChange -= IRuntimeService_RuntimeChange;

            eraDefinitionDatabase = null;
            focusedBattle = null;
            runtimeService = null;
            audioModuleService = null;
            // Clearing audioService makes LateUpdate return at once from here on.
            audioService = null;
        }

        /// <summary>
        /// After the base handling, the name is tested against each known event in turn; the first
        /// match acts and returns, and unmatched names do nothing here.
        /// </summary>
        protected override void ProcessAudioEvent(StaticString audioEventName, object[] args) {
            base.ProcessAudioEvent(audioEventName, args);

            // Fullscreen and light-mix windows switch paired mix states; leaving the light mix
            // restores the full mix.
            if (audioEventName == AudioEvents.FullsScreenWindowEntered) {
                audioService.SetState(fullscreenWindowOn.Value);
                return;
            }
            if (audioEventName == AudioEvents.FullsScreenWindowLeft) {
                audioService.SetState(fullscreenWindowOff.Value);
                return;
            }
            if (audioEventName == AudioEvents.LightMixWindowEntered) {
                audioService.SetState(lightMixState.Value);
                return;
            }
            if (audioEventName == AudioEvents.LightMixWindowLeft) {
                audioService.SetState(fullMixState.Value);
                return;
            }
            // Full-screen video pauses all audio and resumes it when the video ends.
            if (audioEventName == AudioEvents.FullScreenVideoStarted) {
                audioService.Post2DEvent(pauseAllEvent.Value);
                return;
            }
            if (audioEventName == AudioEvents.FullScreenVideoEnded) {
                audioService.Post2DEvent(resumeAllEvent.Value);
                return;
            }

            // Audio is muted on entering a game and unmuted when it starts, at which point the air
            // ambience begins; leaving stops that ambience with a linear fade over
            // transitionDuration.
            if (audioEventName == AudioEvents.GameEntered) {
                audioService.Post2DEvent(muteDuringLoadingEvent.Value);
                return;
            }
            if (audioEventName == AudioEvents.GameStarted) {
                audioService.Post2DEvent(unmuteDuringLoadingEvent.Value);
                audioService.Post2DEvent(playEnvironmentZoomLevelAirEvent.Value);
                return;
            }
            if (audioEventName == AudioEvents.GameLeft) {
                audioService.ExecuteActionOn2DEvent(playEnvironmentZoomLevelAirEvent.Value, Wwise.Interop.AkActionOnEventType.AkActionOnEventType_Stop, transitionDuration, Wwise.Interop.AkCurveInterpolation.AkCurveInterpolation_Linear);
                return;
            }

            // Each cursor click kind posts its own configured 2D event.
            if (audioEventName == AudioEvents.DistrictPlacementCursorClick) {
                audioService.Post2DEvent(districtPlacementCursorClick.Value);
                return;
            }
            if (audioEventName == AudioEvents.MoveArmyCursorClick) {
                audioService.Post2DEvent(moveArmyCursorClick.Value);
                return;
            }
            if (audioEventName == AudioEvents.CutForestCursorClick) {
                audioService.Post2DEvent(cutForestCursorClick.Value);
                return;
            }
            if (audioEventName == AudioEvents.AttackArmyCursorClick) {
                audioService.Post2DEvent(attackArmyCursorClick.Value);
                return;
            }
            if (audioEventName == AudioEvents.BombardCursorClick) {
                audioService.Post2DEvent(bombardCursorClick.Value);
                return;
            }
            if (audioEventName == AudioEvents.RansackCursorClick) {
                audioService.Post2DEvent(ransackCursorClick.Value);
                return;
            }
            if (audioEventName == AudioEvents.SiegeCityCursorClick) {
                audioService.Post2DEvent(siegeCityCursorClick.Value);
                return;
            }
            if (audioEventName == AudioEvents.CampSettlementCursorClick) {
                audioService.Post2DEvent(campSettlementCursorClick.Value);
                return;
            }
            if (audioEventName == AudioEvents.FirstCitySettlementCursorClick) {
                audioService.Post2DEvent(firstCitySettlementCursorClick.Value);
                return;
            }
            if (audioEventName == AudioEvents.AdvancedCitySettlementCursorClick) {
                audioService.Post2DEvent(advancedCitySettlementCursorClick.Value);
                return;
            }

            // Debug events log an error instead of posting when no event is assigned.
            if (audioEventName == AudioEvents.CustomEvent0) {
                if (customEvent0.Value != null)
                    audioService.Post2DEvent(customEvent0.Value);
                else
                    Diagnostics.LogError("[MercuryAudioModule] No event referenced in CustomEvent0.");
                return;
            }
            if (audioEventName == AudioEvents.CustomEvent1) {
                if (customEvent1.Value != null)
                    audioService.Post2DEvent(customEvent1.Value);
                else
                    Diagnostics.LogError("[MercuryAudioModule] No event referenced in CustomEvent1.");
                return;
            }
            if (audioEventName == AudioEvents.CustomEvent2) {
                if (customEvent2.Value != null)
                    audioService.Post2DEvent(customEvent2.Value);
                else
                    Diagnostics.LogError("[MercuryAudioModule] No event referenced in CustomEvent2.");
                return;
            }
            if (audioEventName == AudioEvents.CustomEvent3) {
                if (customEvent3.Value != null)
                    audioService.Post2DEvent(customEvent3.Value);
                else
                    Diagnostics.LogError("[MercuryAudioModule] No event referenced in CustomEvent3.");
                return;
            }
            if (audioEventName == AudioEvents.CustomEvent4) {
                if (customEvent4.Value != null)
                    audioService.Post2DEvent(customEvent4.Value);
                else
                    Diagnostics.LogError("[MercuryAudioModule] No event referenced in CustomEvent4.");
                return;
            }
        }

        /// <summary>
        /// Runs three independent polls each frame: zoom ratio to RTPC, era to state, and turn to a
        /// TurnChanged event.
        /// </summary>
        private void LateUpdate() {
            if (audioService == null)
                return;

            if (Presentation.Presentation.PresentationCameraController != null) {
                var zoomRatio = Presentation.Presentation.PresentationCameraController.ZoomRatio;
                if (Math.Abs(zoomRatio - previousZoomRatio) > zoomRatioEpsilon) {
                    audioService.SetRTPCValue(zoomLevelRTPC.Value, zoomRatio);
                    previousZoomRatio = zoomRatio;
                }
            }

            // Era.
            if (eraDefinitionDatabase != null && Snapshots.GameSnapshot != null) {
                var newEra = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.CurrentEraDefinitionName;
                // An unknown era name is still recorded below, so it is not looked up again until
                // the name changes.
                if (lastSetEraDefinitionName != newEra) {
                    EraDefinition currentEraDefinition = null;
                    if (eraDefinitionDatabase.TryGetValue(newEra, out currentEraDefinition)) {
                        // With three era states, indices 0 to 2 are accepted; index 3 or a
                        // negative index logs an error and no state is set.
                        if (currentEraDefinition.EraIndex >= 0 && currentEraDefinition.EraIndex < eraStates.Length) {
                            audioService.SetState(eraStates[currentEraDefinition.EraIndex].Value);
                        } else {
                            Diagnostics.LogError("'{0}' as no Era RTPC set in '{1}'.", new object[] { newEra.ToString(), GetType().FullName });
                        }
                    }
                    lastSetEraDefinitionName = newEra;
                }
            }

            // Current turn.
            if (Snapshots.GameSnapshot != null) {
                int newTurn = Snapshots.GameSnapshot.PresentationData.CurrentTurn;
                if (newTurn != currentTurn) {
                    currentTurn = newTurn;

                    // The new turn number goes out as the event argument, so other audio modules
                    // can react to it.
                    audioModuleService.SendAudioEvent(AudioEvents.TurnChanged, currentTurn);
                }
            }
        }

        /// <summary>
        /// Keeps the era database reference in step with the runtime's lifetime.
        /// </summary>
        private void IRuntimeService_RuntimeChange(object sender, RuntimeChangeEventArgs e) {
            switch (e.Action) {
                case RuntimeChangeAction.Available: {
                        eraDefinitionDatabase = Databases.GetDatabase<EraDefinition>(false);
                    }
                    break;
                case RuntimeChangeAction.ShuttingDown: {
                        eraDefinitionDatabase = null;
                    }
                    break;
            }
        }

        private void Presentation_OnPresentationChange(PresentationChangeEventArgs presentationChangeEventArgs) {
            switch (presentationChangeEventArgs.Action) {
                case PresentationChangeAction.Started:
                    // Seeding with the current cursor makes the first change compare against what
                    // is really shown, not against null.
                    previousCursor = Presentation.Presentation.PresentationCursorController.CurrentCursor;
                    Presentation.Presentation.PresentationCursorController.CursorChange += PresentationCursorController_OnCursorChange;
                    break;
                case PresentationChangeAction.ShuttingDown:
                    previousCursor = null;
                    // The controller may already be gone at shutdown, so unsubscribing is guarded.
                    if (Presentation.Presentation.PresentationCursorController != null)
                        Presentation.Presentation.PresentationCursorController.CursorChange -= PresentationCursorController_OnCursorChange;
                    break;
            }
        }

        /// <summary>
        /// Entering a battle report from another cursor sets the look-at-battle state and sends
        /// BattleFocused. Moving between battle report cursors for different battles sends
        /// BattleChangedFocus. Leaving a battle report cursor restores the state, sends
        /// BattleUnfocused with the last battle and clears it. Other cursor changes only update
        /// previousCursor.
        /// </summary>
        private void PresentationCursorController_OnCursorChange(Presentation.Cursor cursor) {
            var battleReportCursor = previousCursor as BattleReportCursor;
            var focusedBattleCursor = cursor as BattleReportCursor;
            if (focusedBattleCursor != null) {
                if (battleReportCursor == null) {
                    audioService.SetState(lookAtBattleTrueState.Value);
                    audioModuleService.SendAudioEvent(AudioEvents.BattleFocused, focusedBattleCursor.Battle);
                } else if (focusedBattle != focusedBattleCursor.Battle) {
                    audioModuleService.SendAudioEvent(AudioEvents.BattleChangedFocus, focusedBattleCursor.Battle);
                }
                focusedBattle = focusedBattleCursor.Battle;
            } else if (battleReportCursor != null && focusedBattleCursor == null) {
                audioService.SetState(lookAtBattleFalseState.Value);

                audioModuleService.SendAudioEvent(AudioEvents.BattleUnfocused, focusedBattle);
                focusedBattle = null;
            }
            // Updated on every change so the next call compares against this cursor.
            previousCursor = cursor;
        }
    }
}

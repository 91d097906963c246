/*
 * Runs one camera sequence as a state machine driven by repeated ExecuteActions calls. Initialize
 * copies tile data when the sequence is tile-scoped and builds one progress object per action. The
 * state then moves from Start to Running, then End, then None, and Skip goes to End. While
 * running, actions play one after another in definition order, each blocking the next until it
 * ends. Nuclear-explosion sequences first decide which actions the local player should see and
 * lock their air strikes. StartSequence and StopSequence post a play-state order to the sandbox
 * when bound to an index, and Release clears the executer and resynchronizes entities and
 * visibility.
 */
using System;
using System.Collections.Generic;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.Wwise.Audio;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
    public class CameraSequenceExecuter
    {
        private delegate void ExecuteAction(CameraSequenceAction action, CameraSequenceActionProgress cameraSequenceActionProgress);

        /// <summary>
        /// Lookup uses the action's exact runtime type, so a subclass of a mapped action type falls
        /// back to the base progress in InitSequence.
        /// </summary>
        internal static Dictionary<Type, Type> ProgressPerType;

        private CameraSequenceState state;
        /// <summary>
        /// definition and infoIndex are set by Initialize and cleared by Release; most members read
        /// them, so they are meaningful only in between.
        /// </summary>
        private CameraSequenceDefinition definition;
        private int infoIndex;

        /// <summary>
        /// The array is reused across sequences and only grows; only the first actionProgressCount
        /// entries belong to the current definition.
        /// </summary>
        private CameraSequenceActionProgress[] actionProgress;
        private int actionProgressCount;

        /// <summary>
        /// -1 means unbound, and no sandbox order is posted at start or stop in that case.
        /// </summary>
        internal int CameraSequenceIndex;

        /// <summary>
        /// A private copy of the local empire's tile info for tile-scoped sequences, updated only
        /// at the positions passed to RefreshTileInfoSelection.
        /// </summary>
        private TileInfo[] tilesCache;

        static CameraSequenceExecuter()
        {
            ProgressPerType = new Dictionary<Type, Type>
            {
                {typeof(CameraSequenceAction_CinematicMode), typeof(CameraSequenceActionProgress_CinematicMode)},
                {typeof(CameraSequenceAction_HideArmies), typeof(CameraSequenceActionProgress_Armies)},
                {typeof(CameraSequenceAction_Zoom), typeof(CameraSequenceActionProgress_Zoom)},
                {typeof(CameraSequenceAction_Display), typeof(CameraSequenceActionProgress_Display)},
                {typeof(CameraSequenceAction_ShowArmyEvolving), typeof(CameraSequenceActionProgress_ShowArmyEvolving)},
                {typeof(CameraSequenceAction_PanOverSettlement), typeof(CameraSequenceActionProgress_PanOverSettlement)},
                {typeof(CameraSequenceAction_StartNuclearPreparation), typeof(CameraSequenceActionProgress_StartNuclearPreparation)},
                {typeof(CameraSequenceAction_ShowNuclearLaunch), typeof(CameraSequenceActionProgress_ShowNuclearLaunch)},
                {typeof(CameraSequenceAction_ShowNuclearTrajectory), typeof(CameraSequenceActionProgress_ShowNuclearTrajectory)},
                {typeof(CameraSequenceAction_ShowNuclearTarget), typeof(CameraSequenceActionProgress_ShowNuclearTarget)},
                {typeof(CameraSequenceAction_ShowNuclearExplosion), typeof(CameraSequenceActionProgress_ShowNuclearExplosion)},
                {typeof(CameraSequenceAction_ActionWithPrerequisite), typeof(CameraSequenceActionProgress_ActionWithPrerequisite)},
                {typeof(CameraSequenceAction_PanOver), typeof(CameraSequenceActionProgress_PanOver)},
            };
        }

        public CameraSequenceState State
        {
            get { return this.state; }
        }

        public bool IsSkippable
        {
            // Reads the current definition, which Release sets to null.
            get { return definition.Skippable; }
        }

        public void OnDraw()
        {
            // GUILayout is Unity's immediate-mode GUI, so this must run inside an OnGUI pass.
            GUILayout.Label($"Camera sequence state: {State} with {actionProgressCount} actions.");
            for (int i = 0; i < actionProgressCount; i++)
            {
                this.actionProgress[i].OnDraw();
            }
        }

        public void BindTo(int sequenceIndex)
        {
            CameraSequenceIndex = sequenceIndex;
        }

        public void UnBind()
        {
            CameraSequenceIndex = -1;
        }

        public void Initialize(CameraSequenceDefinition cameraSequenceDefinition, int cameraSequenceInfoIndex)
        {
            this.definition = cameraSequenceDefinition;
            this.infoIndex = cameraSequenceInfoIndex;
            // Resetting the shared index before the progress objects are built makes every action
            // start by reading the first additional-data entry.
            CameraSequenceActionProgress.AdditionalDataIndex = 0;

            // 타일 정보 업데이트
            if ((definition.Scope & CameraSequenceScopeType.Tile) != 0)
            {
                TileInfo[] sourceTiles = (TileInfo[])Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.TileInfo;
                // The cache is reallocated and copied only when its size changes; at the same size
                // its contents are kept and are refreshed per position elsewhere.
                if (tilesCache == null || tilesCache.Length != sourceTiles.Length)
                {
                    Array.Resize(ref tilesCache, sourceTiles.Length);
                    sourceTiles.CopyTo(tilesCache, 0);
                }
            }

            // InitSequence runs last because it reads definition and infoIndex set above, and it
            // leaves the state at Start.
            InitSequence();
        }

        public void ExecuteActions()
        {
            // A skip takes two calls: the first moves Skip to End, and the next runs StopSequence,
            // which sets None; None and Undefined do nothing, and any other value throws.
            switch (State)
            {
                case CameraSequenceState.Start:
                    StartSequence();
                    break;
                case CameraSequenceState.Running:
                    UpdateSequence();
                    break;
                case CameraSequenceState.Skip:
                    state = CameraSequenceState.End;
                    break;
                case CameraSequenceState.End:
                    StopSequence();
                    break;
                case CameraSequenceState.None:
                case CameraSequenceState.Undefined:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public void StopActions()
        {
            // Stops at once whatever the state: posts the stop order if bound, calls StopAction on
            // every action and sets the state to None.
            StopSequence();
        }


        public void Release()
        {
            // After this, a new Initialize is needed before the executer can run again.
            state = CameraSequenceState.Undefined;
            definition = null;
            infoIndex = -1;
            CameraSequenceIndex = -1;

            // resynchronize armies and districts (for the total army count per players)
            Presentation.PresentationEntityFactoryController.SynchronizeArmyInfo(false);
            Presentation.PresentationEntityFactoryController.SynchronizeSquadronInfo();
            Presentation.PresentationEntityFactoryController.SynchronizeDistrictInfo();
            Presentation.PresentationEntityFactoryController.SynchronizeConstructionInfo(false);

            // On peut être locké par un butin pendant un EndTurn, mais la présentation reste fixe tant que le joueur n'a pas dit "next turn" -> on refresh correctement la visibilité
            Presentation.PresentationVisibilityController.RefreshVisibility();
        }

        public bool IsScopeLocked(CameraSequenceScopeType scopeType)
        {
            // Any state other than the enum's zero value counts as playing here.
            if (state == 0)
            {
                // Scope is locked only if camera sequence is playing
                return false;
            }

            // Scope is a set of flags, so a query naming several scopes is locked when any one of
            // them is in the definition's scope.
            if ((definition.Scope & scopeType) == 0)
            {
                // We are asking for an info related to a scope the cam sequence doesn't play with
                return false;
            }

            return true;
        }

        public bool DoesHideArmyActionEnded()
        {
            // Only the first Armies progress is checked: the result is true once it has ended, and
            // false while it is running or when the definition has no such action.
            for (int i = 0; i < actionProgressCount; ++i)
            {
                if (actionProgress[i] is CameraSequenceActionProgress_Armies action)
                {
                    if (!action.Ended)
                    {
                        return false;
                    }
                    else
                    {
                        // Keep hiding armies (for damage)
                        return true;
                    }
                }
            }
            return false;
        }

        // tilesCache 는 tileInfo 에 맞게 유지되는 버퍼임
        // 어차피 Explore 되는 순간 tileInfo 업데이트 되고, CameraSequence 에서 참고하는 정보는 source 와 동일해야하기 때문에
        // TransferTileInfo( tilesCache ) 를 늘어나는 사이즈만큼 Copy 해서 넘길 수는 없음
        // terrain 에 넘겨가며 업데이트는 해줘야함
        public void RefreshTileInfoSelection(int[] positions, int positionsCount)
        {
            // Each listed position is copied from the live snapshot into the cache, then the whole
            // cache is sent to the terrain; positions must be valid indexes of a cache built by a
            // tile-scoped Initialize, and only the first positionsCount entries are read.
            TileInfo[] sourceTiles = (TileInfo[])Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.TileInfo;
            for (int i = 0; i < positionsCount; ++i)
            {
                int position = positions[i];
                tilesCache[position] = sourceTiles[position];
            }

            Presentation.PresentationTerrainController.TransferTileInfo(tilesCache);
        }

        private void InitSequence()
        {
            int count = definition.Actions.Length;
            this.actionProgressCount = count;

            // Array.Resize creates the array when it is null and otherwise only enlarges it.
            if (this.actionProgress == null || this.actionProgress.Length < count)
            {
                Array.Resize(ref this.actionProgress, count);
            }

            for (int i = 0; i < count; i++)
            {
                CameraSequenceAction action = definition.Actions[i];
                var type = action.GetType();
                // An unmapped action type still gets a base progress object, so the sequence runs
                // with an error logged instead of stopping.
                if (!ProgressPerType.TryGetValue(type, out Type progressType))
                {
                    Diagnostics.LogError($"[CameraSequence] CameraSequenceActionProgress of type {action.GetType()} has not been defined. Please provide one in CameraSequenceExecuter constructor.");
                    progressType = typeof(CameraSequenceActionProgress);
                }

                // A new instance is created for every action on every Initialize, so per-action
                // fields such as flags and line buffers start from their defaults.
                this.actionProgress[i] = Activator.CreateInstance(progressType) as CameraSequenceActionProgress;
                this.actionProgress[i].InitAction(action, infoIndex);
            }

            // Restrictions are applied after all progress objects exist, because they may mark
            // some of them Ended.
            if (Snapshots.CameraSequenceSnapshot.PresentationData.CameraSequences.Data[infoIndex].CameraSequence == CameraSequenceType.NuclearExplosion)
            {
                InitNuclearExplosionSequence();
            }

            state = CameraSequenceState.Start;
        }

        /// <summary>
        /// Works in three passes. The first joins, over active non-override actions, the Player or
        /// Relative flag each one's explosion entry earns the local empire. The second ends
        /// override actions whose PlayRestriction shares no flag with that union, and ends other
        /// actions whose own entry's class shares none. The third locks every air strike listed in
        /// the sequence.
        /// </summary>
        private void InitNuclearExplosionSequence()
        {
            // Update restriction access
            CameraSequenceRestrictionType restrictions = CameraSequenceRestrictionType.None;
            int localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
            // For example, local empire index 3 gives bit 8, which is tested against
            // EmpireConcernBits.
            int empireBit = 1 << localEmpireIndex;
            ref CameraSequenceInfo cameraSequenceInfo = ref Snapshots.CameraSequenceSnapshot.PresentationData.CameraSequences.Data[infoIndex];
            ArrayWithFrame<NuclearStrikeInfo> nuclearStrikes = Snapshots.NuclearStrikeSnapshot.PresentationData.NuclearStrikes;

            PresentationAirStrike presentationAirStrike = null;
            int nuclearExplosionIndex = 0;

            // Precompute restrictions
            int actionCount = definition.Actions.Length;
            for (int i = 0; i < actionCount; ++i)
            {
                CameraSequenceAction action = definition.Actions[i];

                // Global restriction
                if (action.GlobalRestrictionOverride || !action.Active)
                {
                    continue;
                }

                // AdditionalInt indexes the nuclear strike array, while AdditionalGUID in the same
                // entry names the air strike.
                int nuclearIndex = cameraSequenceInfo.CameraSequenceAdditionalDatas[nuclearExplosionIndex].AdditionalInt;
                ref NuclearStrikeInfo nuclearStrike = ref nuclearStrikes.Data[nuclearIndex];
                // Player wins over Relative: an empire that launched or is targeted by the strike
                // is never also checked against the concern bits.
                if (nuclearStrike.InstigatorEmpireIndex == localEmpireIndex || nuclearStrike.TargetEmpireIndex == localEmpireIndex)
                {
                    restrictions |= CameraSequenceRestrictionType.Player;
                }
                else if ((cameraSequenceInfo.CameraSequenceAdditionalDatas[nuclearExplosionIndex].EmpireConcernBits & empireBit) != 0)
                {
                    restrictions |= CameraSequenceRestrictionType.Relative;
                }

                // if next additional data is nuke explosion (stop action), the footer action one is covered by this prediction progress, we should'nt increment nuclear explosion index
                if (action is CameraSequenceAction_ShowNuclearExplosion && nuclearExplosionIndex + 1 < cameraSequenceInfo.CameraSequenceAdditionalDatas.Count)
                {
                    ++nuclearExplosionIndex;
                }
            }

            // The second pass walks the same actions again from the first entry, this time
            // skipping only inactive ones.
            nuclearExplosionIndex = 0;
            for (int i = 0; i < actionProgressCount; ++i)
            {
                CameraSequenceAction action = definition.Actions[i];
                if (!action.Active)
                {
                    continue;
                }

                bool shouldEndAction = false;

                if (action.GlobalRestrictionOverride)
                {
                    // Override actions are judged on the union from the first pass; for example, a
                    // union of Relative alone ends an action whose PlayRestriction is only Player.
                    if ((restrictions & action.PlayRestriction) == CameraSequenceRestrictionType.None)
                    {
                        shouldEndAction = true;
                    }
                }
                else
                {
                    // Specific player case with Nuclear Explosion (skip action for neutral empire and override the global restriction)
                    int nuclearIndex = cameraSequenceInfo.CameraSequenceAdditionalDatas[nuclearExplosionIndex].AdditionalInt;
                    ref NuclearStrikeInfo nuclearStrike = ref nuclearStrikes.Data[nuclearIndex];

                    ulong airStrikeGuid = cameraSequenceInfo.CameraSequenceAdditionalDatas[nuclearExplosionIndex].AdditionalGUID;
                    if (!Presentation.PresentationAirStrikeReportController.TryGetAirStrike(airStrikeGuid, out presentationAirStrike))
                    {
                        Diagnostics.LogError($"[CameraSequence] InitNuclearExplosionSequence failed to get AirStrike #{airStrikeGuid}");
                        continue;
                    }

                    CameraSequenceRestrictionType explosionScoreRestriction = CameraSequenceRestrictionType.None;
                    if (nuclearStrike.InstigatorEmpireIndex == localEmpireIndex || nuclearStrike.TargetEmpireIndex == localEmpireIndex)
                    {
                        explosionScoreRestriction = CameraSequenceRestrictionType.Player;
                    }
                    else if ((cameraSequenceInfo.CameraSequenceAdditionalDatas[nuclearExplosionIndex].EmpireConcernBits & empireBit) != 0)
                    {
                        explosionScoreRestriction = CameraSequenceRestrictionType.Relative;
                    }
                    else
                    {
                        // A strike that concerns the local empire in no way is classed Neutral,
                        // and its missile take-off is skipped.
                        explosionScoreRestriction = CameraSequenceRestrictionType.Neutral;
                        presentationAirStrike.SkipMissileTakeOff();
                    }

                    if ((explosionScoreRestriction & action.PlayRestriction) == CameraSequenceRestrictionType.None)
                    {
                        shouldEndAction = true;
                    }
                }

                if (shouldEndAction)
                {
                    // Marking Ended before the action starts makes UpdateSequence pass over it
                    // without ever calling StartAction.
                    actionProgress[i].Ended = true;
                }

                // if next additional data is nuke explosion (stop action), the footer action one is covered by this prediction progress, we should'nt increment nuclear explosion index
                if (action is CameraSequenceAction_ShowNuclearExplosion && nuclearExplosionIndex + 1 < cameraSequenceInfo.CameraSequenceAdditionalDatas.Count)
                {
                    ++nuclearExplosionIndex;
                }
            }

            // Lock the air strikes for the camera sequence
            int trajectoryCount = cameraSequenceInfo.CameraSequenceAdditionalDatas.Count;
            // Every listed strike is locked, whatever restrictions were computed above.
            for (int i = 0; i < trajectoryCount; ++i)
            {
                ulong airStrikeGuid = cameraSequenceInfo.CameraSequenceAdditionalDatas[i].AdditionalGUID;
                if (!Presentation.PresentationAirStrikeReportController.TryGetAirStrike(airStrikeGuid, out presentationAirStrike))
                {
                    Diagnostics.LogError($"[CameraSequence] InitNuclearExplosionSequence failed to get AirStrike #{airStrikeGuid}");
                    continue;
                }
                presentationAirStrike.LockByCameraSequence(true);
            }
        }

        private void StartSequence()
        {
            if (CameraSequenceIndex >= 0)
            {
                // Start the camera sequence state
                SandboxManager.PostOrder(new OrderChangeCameraSequenceState { CameraSequenceIndex = CameraSequenceIndex, IsPlaying = true });
            }
            // Running makes the next ExecuteActions call go to UpdateSequence.
            state = CameraSequenceState.Running;
            Presentation.PresentationCursorController.ChangeToDefaultCursor(true);

            ref CameraSequenceInfo info = ref Snapshots.CameraSequenceSnapshot.PresentationData.CameraSequences.Data[infoIndex];

            // Narrator
            Presentation.PresentationNarratorController.TryReadCameraSequenceNarratorSentence(info.NarratorData);

            // Audio
            if (definition.SequenceStartAudioEvent.Value != null)
            {
                Services.GetService<IAudioService>().Post2DEvent(definition.SequenceStartAudioEvent.Value);
            }

            // Endgame sequences also fade to black, and UpdateSequence allows the end game screen
            // when they finish.
            if (info.CameraSequence == CameraSequenceType.Endgame)
            {
                IUIService uiService = Services.GetService<IUIService>();
                uiService.RequestFadeToBlack(0.25f);
            }
        }

        private void UpdateSequence()
        {
            // Actions play strictly in order: the first unended one is started if needed and
            // updated, and the method returns while it is still running. If it ends during this
            // update, the loop moves on and starts and updates the next one in the same call.
            bool areAllActionsEnded = true;
            for (int i = 0; i < actionProgressCount; i++)
            {
                CameraSequenceActionProgress cameraSequenceActionProgress = actionProgress[i];
                if (cameraSequenceActionProgress.Ended)
                {
                    continue;
                }
                
                if (cameraSequenceActionProgress.Started == false)
                {
                    cameraSequenceActionProgress.StartAction();
                }

                // If the last action ends during this call, the flag is already false, so the End
                // state is only reached on the next call.
                areAllActionsEnded = false;

                cameraSequenceActionProgress.UpdateAction();

                // Should not start next cam sequence event while previous one is playing
                if (cameraSequenceActionProgress.Ended == false)
                {
                    return;
                }
            }

            if (areAllActionsEnded)
            {
                if (Snapshots.CameraSequenceSnapshot.PresentationData.CameraSequences.Data[infoIndex].CameraSequence == CameraSequenceType.Endgame)
                {
                    InGameFullscreenGroup.AllowEndGameScreen();
                }
                // End makes the next ExecuteActions call run StopSequence.
                state = CameraSequenceState.End;
            }
        }

        private void StopSequence()
        {
            if (CameraSequenceIndex >= 0)
            {
                // Stop the camera sequence state
                SandboxManager.PostOrder(new OrderChangeCameraSequenceState { CameraSequenceIndex = CameraSequenceIndex, IsPlaying = false });
            }

            // Car certaines actions peuvent ne pas être finies et demander d'être stoppée
            // comme par exemple l'explosion nucléaire qui dezoom pour attendre l'explosion et peut se stopper avant .
            for (int i = 0; i < actionProgressCount; i++)
            {
                // StopAction is called on every action, including those that have already ended or
                // never started.
                actionProgress[i].StopAction();
            }

            // Setting None before the end audio means that further ExecuteActions calls do nothing
            // until the next Initialize.
            state = CameraSequenceState.None;

            // Audio
            if (definition.SequenceEndAudioEvent.Value != null)
            {
                Services.GetService<IAudioService>().Post2DEvent(definition.SequenceEndAudioEvent.Value);
            }
        }
    }
}

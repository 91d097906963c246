/*
 * Drives the two diplomacy avatars through spoken exchanges built from diplomatic transactions.
 * DoStart must finish first: it creates one avatar per major empire, the two dialog slots, the
 * lip-sync table and the cached delegates, and it registers the instance globally so audio
 * callbacks reach it. StartDialogBetween binds both slots and subscribes to snapshot changes. Each
 * change runs CheckAgainstDialog, which acknowledges new transactions, queues the chosen ones by
 * index and plays the next one when idle. Gesture animation starts each line's audio, audio
 * markers drive subtitles and lip-sync, and the end-of-event callback moves from the initiator's
 * line to the response and then to the next queued transaction.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using Cyrotor;
using Cyrotor.Extensions;
using Cyrotor.Framework;
using static Cyrotor.Framework.Databases;
using Cyrotor.Mercury.Avatar;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.AI;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Session;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain.Avatar;
using Cyrotor.Wwise.Audio;
using Cyrotor.Wwise.Interop;
using UnityEngine;

#endregion

namespace Cyrotor.Mercury.Presentation {
    public class PresentationAvatarController : PresentationController {
        /// <summary>
        /// Used when CheckAgainstDialog cuts a line short. It is passed to DialogFadeOut, which
        /// stops the current audio event over this many milliseconds with an S-curve.
        /// </summary>
        [SerializeField] private int fadeOutDurationInMilliseconds = 500;

        /// <summary>
        /// Supplies dialog containers, looked up by dialog id, personality, attitude and gender. It
        /// also supplies the panoramic audio parameter handed to both slots in StartDialogBetween.
        /// </summary>
        [SerializeField]
        private AvatarDialogAsset avatarDialogs;

        /// <summary>
        /// Slot for the local empire's avatar. It is created in InitializeDialogs, bound in
        /// StartDialogBetween and dropped in ReleaseDialogs.
        /// </summary>
        private AvatarForDialog localAvatar;
        private AvatarForDialog otherAvatar;
        /// <summary>
        /// Holds the dialog ids, chosen variations and attitudes for the transaction being played.
        /// Its State (Idle, InitiatorTalk, OtherRespond or Stopped) decides which slot
        /// GetCurrentTalkingAvatar returns and what CheckAgainstNextDialogPart does when audio
        /// ends.
        /// </summary>
        private DiplomaticDialog currentDiplomaticDialog;
        /// <summary>
        /// Pending delayed call of PlayDialogReaction. While it is Pending,
        /// CheckAgainstNextDialogPart will not leave OtherRespond, and CheckAgainstDialog cancels
        /// it before starting a new transaction from Idle.
        /// </summary>
        private IAsyncOperation delayedDialogReaction;

        /// <summary>
        /// Indexes into the cursor snapshot's transaction collection, in play order. The queue is
        /// cleared on dialog start and stop and whenever the game turn advances.
        /// </summary>
        private Queue<int> transactionToPlayQueue = new Queue<int>();
        /// <summary>
        /// Delegates reused for DelayCall. They are assigned at the end of DoStart and cleared at
        /// shutdown, so DelayCall receives the same instances each time.
        /// </summary>
        private Action cachedDialogReaction;
        private Action cachedInitialDialogCheck;
        /// <summary>
        /// When false, FillTransactionQueue skips GreetingsMade transactions. It is set true at
        /// dialog start and whenever a crisis proposition is queued ahead of the top transaction.
        /// </summary>
        private bool shouldPlayGreetingTransaction;

        /// <summary>
        /// Lip-sync clips keyed by asset name. Audio marker labels are looked up here, so a marker
        /// label must equal a clip name for lip-sync to play.
        /// </summary>
        private Dictionary<string, IxlaVio.Lipsync.LipSyncData> lipSyncDatas;
        [SerializeField] private Framework.Asset.AssetBundleManifest lipsyncDataAssetBundle;

        /// <summary>
        /// Records whether the primary action of the transaction being played is one of the eight
        /// proposal, call, demand-call or advice actions listed in Play.
        /// </summary>
        private bool isPlayingAProposition;
        /// <summary>
        /// When set, the response line of an exchange is dropped. The next time an initiator's line
        /// ends, CheckAgainstNextDialogPart goes straight to Idle and clears this flag.
        /// </summary>
        private bool skipNextResponse;

        /// <summary>
        /// Pairs the initiator's line and the responder's line for one transaction. StartWithLocal
        /// tells which slot speaks first.
        /// </summary>
        public struct DiplomaticDialog {
            public bool StartWithLocal;

            public DiplomaticDialogState State;
            public AvatarDialog InitiatorDialog;
            public AvatarDialog OtherDialog;

            /// <summary>
            /// Resolves both dialog ids from the transaction, sets StartWithLocal from InitiateByMe
            /// and resets State to Idle. The caller must set the talking state afterwards, and must
            /// fill attitudes and variations itself.
            /// </summary>
            public static void FillDialogIds(ref DiplomaticDialog diplomaticDialog, ref DiplomaticTransaction transaction) {
                DiplomaticDialogId.Enum initiatorDiplomaticDialogId;
                DiplomaticDialogId.Enum otherDiplomaticDialogId;
                DiplomaticDialogId.GetDialogId(ref transaction, out initiatorDiplomaticDialogId, out otherDiplomaticDialogId);

                diplomaticDialog.StartWithLocal = transaction.InitiateByMe;

                diplomaticDialog.InitiatorDialog.DiplomaticDialogId = initiatorDiplomaticDialogId;
                diplomaticDialog.OtherDialog.DiplomaticDialogId = otherDiplomaticDialogId;
                diplomaticDialog.State = DiplomaticDialogState.Idle;
            }

            /// <summary>
            /// One side's line. CurrentAttitude selects the dialog container; DestinationAttitude
            /// comes from that container and becomes the gesture's desired state; DialogVariation
            /// carries the gesture and audio to play.
            /// </summary>
            public struct AvatarDialog {
                public DiplomaticDialogId.Enum DiplomaticDialogId;
                public AvatarAnimationAttitude.Enum CurrentAttitude;
                public AvatarAnimationAttitude.Enum DestinationAttitude;
                public DialogVariation DialogVariation;

                public void Log(int empireIndex) {
                }
            }
        }

        /// <summary>
        /// One of the two speaking slots. It hooks the avatar's animator events so that a line runs
        /// in stages: Play requests the gesture, entering the gesture state posts the audio, a
        /// blend-out marker is held back until the audio ends, and a pending attitude correction is
        /// applied on the next idle state.
        /// </summary>
        private class AvatarForDialog {
            public bool IsGesturing;
            public bool IsTalking;
            /// <summary>
            /// Set when the animation's blend-out marker arrives while a line's audio is still
            /// assigned. The trigger-out is then deferred to the end of the audio or to
            /// StopDialogAnimation.
            /// </summary>
            public bool HasBlendOutTriggerBeenReached;
            public AvatarDepiction Avatar;

            /// <summary>
            /// uint.MaxValue means no audio event is playing for this slot. Unbind only stops
            /// playback when the id is below this value.
            /// </summary>
            public uint PlayingId = uint.MaxValue;
            public AudioEventHandle CurrentDialogEventHandle;

            public int EmpireIndex = -1;

            /// <summary>
            /// Requests end-of-event and marker callbacks, which are the two cases
            /// OnDialogEventCallback handles.
            /// </summary>
            private static AkCallbackType callbackType = AkCallbackType.AK_EndOfEvent | AkCallbackType.AK_Marker;
            private AudioGameParameterHandle panoramicGameParameterHandle;
            private IAudioService audioService;
            /// <summary>
            /// Set by CorrectAttitude and consumed once on the next idle state entry.
            /// </summary>
            private bool correctionNeeded;
            private bool isLocal;

            /// <summary>
            /// Subscribes to the avatar's animator and blend-out events and resets playback state.
            /// Unbind removes these handlers; binding again without calling it leaves the earlier
            /// subscriptions in place.
            /// </summary>
            public void Bind(int empireIndex, bool isLocal, AvatarDepiction avatar, AudioGameParameterHandle panoramicGameParameterHandle) {
                this.EmpireIndex = empireIndex;
                this.Avatar = avatar;
                this.isLocal = isLocal;

                Avatar.AnimatorState.GestureStateEntered += Avatar_GestureStateEntered;
                Avatar.AnimatorState.GestureStateLeft += Avatar_GestureStateLeft;
                Avatar.AnimatorState.IdleStateEntered += Avatar_IdleStateEntered;
                Avatar.AnimatorState.TransitionStateEntered += Avatar_IdleTransitionStateEntered;
                Avatar.BlendOutMarkerReached += Avatar_BlendOutMarkerReached;

                audioService = Services.GetService<IAudioService>();
                this.panoramicGameParameterHandle = panoramicGameParameterHandle;

                PlayingId = uint.MaxValue;
                CurrentDialogEventHandle = null;
                correctionNeeded = false;
            }

            /// <summary>
            /// The null checks let this run on a slot that was never bound. It detaches the
            /// handlers, clears the gesture, stops any playing audio with a fade of 100 on a linear
            /// curve and stops lip-sync. It then resets the panoramic parameter to 0 before
            /// dropping all references.
            /// </summary>
            public void Unbind() {
                if (Avatar != null) {
                    Avatar.AnimatorState.GestureStateEntered -= Avatar_GestureStateEntered;
                    Avatar.AnimatorState.GestureStateLeft -= Avatar_GestureStateLeft;
                    Avatar.AnimatorState.IdleStateEntered -= Avatar_IdleStateEntered;
                    Avatar.AnimatorState.TransitionStateEntered -= Avatar_IdleTransitionStateEntered;
                    Avatar.BlendOutMarkerReached -= Avatar_BlendOutMarkerReached;
                    Avatar.SetAnimationGesture(AvatarAnimationGesture.Enum.None, false);
                }

                if (audioService != null) {
                    if (PlayingId < uint.MaxValue) {
                        audioService.StopPlayingID(PlayingId, 100, AkCurveInterpolation.AkCurveInterpolation_Linear);

                        Avatar?.LipsyncStop(true);
                        PlayingId = uint.MaxValue;
                    }

                    if (panoramicGameParameterHandle != null) {
                        audioService.SetRTPCValue(panoramicGameParameterHandle, 0.0f);
                        panoramicGameParameterHandle = null;
                    }
                }

                correctionNeeded = false;
                EmpireIndex = -1;
                Avatar = null;
                audioService = null;
                CurrentDialogEventHandle = null;
            }

            /// <summary>
            /// Starts a line through animation only. It sets the gesture, the desired attitude and
            /// the gesture choice, stores the audio handle and fires the trigger; the audio itself
            /// is posted later in Avatar_GestureStateEntered. A missing audio handle only logs a
            /// warning here, while InvalidData returns before the animator is touched.
            /// </summary>
            public void Play(ref DialogVariation dialogVariation, AvatarAnimationAttitude.Enum dialogTargetAttitude) {
                if (dialogVariation.AudioHandle.Value == null) {
                    Diagnostics.LogWarning("Missing AudioHandle for dialog variation " + dialogVariation.Name + "!");
                }

                if (dialogVariation.Status == DialogVariationStatus.InvalidData) {
                    Diagnostics.LogWarning("Invalid dialog variation data, play aborted.");
                    return;
                }

                // Reset so that a blend-out recorded for the previous line is not carried into
                // this one.
                HasBlendOutTriggerBeenReached = false;
                this.Avatar.SetAnimationGesture(dialogVariation.Gesture, true);
                this.Avatar.SetAnimationGestureDesiredState((int) dialogTargetAttitude);
                this.Avatar.SetAnimationGestureChoice(dialogVariation.MecanimIntValue);
                CurrentDialogEventHandle = dialogVariation.AudioHandle.Value;

                this.Avatar.SetAnimationTriggerOut();

                IsGesturing = true;
            }

            /// <summary>
            /// Ends a line, whether early or at its natural end. If the slot is speaking, it clears
            /// the talking gesture and lip-sync. It then drops the audio handle and fires any
            /// blend-out that was deferred while audio was playing.
            /// </summary>
            public void StopDialogAnimation() {
                if (IsTalking) {
                    IsTalking = false;
                    this.Avatar.SetAnimationGesture(AvatarAnimationGesture.Enum.None, false);
                    this.Avatar.LipsyncStop(true);
                }

                // With the handle cleared, any later blend-out marker triggers out at once instead
                // of being deferred.
                CurrentDialogEventHandle = null;
                if (HasBlendOutTriggerBeenReached) {
                    this.Avatar.SetAnimationTriggerOut();
                    HasBlendOutTriggerBeenReached = false;
                }
            }

            /// <summary>
            /// Does nothing when the two attitudes match. Otherwise it sets the desired state to
            /// gameplayAttitude and leaves the transition to Avatar_IdleStateEntered. For example,
            /// a target of Diplomatic with a gameplay attitude of Furious requests Furious on the
            /// next idle.
            /// </summary>
            public void CorrectAttitude(AvatarAnimationAttitude.Enum gameplayAttitude, AvatarAnimationAttitude.Enum targetAttitude) {
                if (targetAttitude == gameplayAttitude) {
                    return;
                }

                this.Avatar.SetAnimationGestureDesiredState((int) gameplayAttitude);
                correctionNeeded = true;
            }

            /// <summary>
            /// Does nothing when no line is assigned. Otherwise it stops the stored 2D audio event
            /// over the given duration with an S-curve.
            /// </summary>
            public void DialogFadeOut(int fadeOutDurationInMilliseconds) {
                if (CurrentDialogEventHandle == null) {
                    return;
                }

                audioService.ExecuteActionOn2DEvent(CurrentDialogEventHandle, AkActionOnEventType.AkActionOnEventType_Stop, fadeOutDurationInMilliseconds, AkCurveInterpolation.AkCurveInterpolation_SCurve);
            }

            /// <summary>
            /// With no current line there is nothing to wait for, so the trigger fires at once.
            /// With a line assigned, the trigger waits for the end of the audio.
            /// </summary>
            private void Avatar_BlendOutMarkerReached() {
                if (CurrentDialogEventHandle == null) {
                    this.Avatar.SetAnimationTriggerOut();
                    HasBlendOutTriggerBeenReached = false;
                    return;
                }

                HasBlendOutTriggerBeenReached = true;
            }

            /// <summary>
            /// The gesture is reapplied without its flag. If IsTalking is true, the entry only
            /// resets the flag, so the audio is not posted a second time. Otherwise the audio event
            /// is posted with the panoramic parameter set to -1 for the local slot and 1 for the
            /// other slot, and narrator audio is stopped.
            /// </summary>
            private void Avatar_GestureStateEntered(AvatarAnimationAttitude.Enum attitude, AvatarAnimationGesture.Enum gesture) {
                this.Avatar.SetAnimationGesture(gesture, false);
                if (IsTalking) {
                    IsTalking = false;
                    return;
                }

                if (CurrentDialogEventHandle != null) {
                    if (panoramicGameParameterHandle != null) {
                        audioService.SetRTPCValue(panoramicGameParameterHandle, isLocal ? -1.0f : 1.0f);
                    }

                    // The callback goes through the globally registered controller instance, which
                    // is set at the end of DoStart.
                    PlayingId = audioService.Post2DEvent(CurrentDialogEventHandle, callbackType, Presentation.PresentationAvatarController.OnDialogEventCallback, null);
                    Presentation.PresentationNarratorController.StopAudio();

                    // A PlayingId of 0, or a None gesture, leaves IsTalking false. Only a nonzero
                    // id with a real gesture marks the slot as talking and clears the gesture.
                    if (PlayingId != 0 && gesture != AvatarAnimationGesture.Enum.None) {
                        IsTalking = true;
                        this.Avatar.SetAnimationGesture(AvatarAnimationGesture.Enum.None, true);
                    }
                } else {
                    Diagnostics.LogWarning("Current dialog's AudioEventHandle is null.");
                }
            }

            /// <summary>
            /// Leaving the gesture clears IsGesturing and discards any deferred blend-out.
            /// </summary>
            private void Avatar_GestureStateLeft(AvatarAnimationAttitude.Enum attitude, AvatarAnimationGesture.Enum gesture) {
                IsGesturing = false;
                HasBlendOutTriggerBeenReached = false;
            }

            /// <summary>
            /// Applies a correction queued by CorrectAttitude: it enables the idle transition and
            /// fires the trigger, then clears the flag so this happens only once.
            /// </summary>
            private void Avatar_IdleStateEntered(AvatarAnimationAttitude.Enum attitude) {
                if (correctionNeeded) {
                    this.Avatar.SetAnimationIdleTransition(true);
                    this.Avatar.SetAnimationTriggerOut();
                    correctionNeeded = false;
                }
            }

            /// <summary>
            /// Clears the idle-transition flag as soon as the transition starts.
            /// </summary>
            private void Avatar_IdleTransitionStateEntered(AvatarAnimationAttitude.Enum attitude) {
                this.Avatar.SetAnimationIdleTransition(false);
            }
        }

        /// <summary>
        /// Avatar dialog sounds started/stopped.
        /// </summary>
        public event EventHandler<DiplomaticAvatarSoundsEventArgs> AvatarDialogSoundChange;

        /// <summary>
        /// State of the exchange being played. It is Stopped after InitializeDialogs and after
        /// StopDialogs.
        /// </summary>
        public DiplomaticDialogState CurrentDipomaticState { get { return currentDiplomaticDialog.State; } }

        public int QueueCount { get { return transactionToPlayQueue.Count; } }

        public Dictionary<int, DiplomaticDialogId.Enum> MoodDialogIdLookup;

        private const int DialogSwitchCount = 3;

        /// <summary>
        /// Opens a dialog between two major empires. It binds the local slot and the other slot to
        /// their diplomacy depictions and forces each avatar to the attitude derived from the
        /// current relation. It then resets the exchange to Idle with greetings allowed and an
        /// empty queue, schedules a first CheckAgainstDialog, and subscribes to diplomatic snapshot
        /// changes. DoStart must have completed, because the slots and the cached delegate are
        /// created there.
        /// </summary>
        public void StartDialogBetween(int localEmpireIndex, int otherEmpireIndex) {
            var localGuid = perMajorEmpireAvatarDiplomats[localEmpireIndex];
            var localDepiction = avatarService.GetOrCreateAvatarDepiction(localGuid, avatarService.DiplomacyTheaterName);

            var otherGuid = perMajorEmpireAvatarDiplomats[otherEmpireIndex];
            var otherDepiction = avatarService.GetOrCreateAvatarDepiction(otherGuid, avatarService.DiplomacyTheaterName);

            this.localAvatar.Bind(localEmpireIndex, true, localDepiction, avatarDialogs.AvatarPanoramicAudioHandle.Value);
            this.otherAvatar.Bind(otherEmpireIndex, false, otherDepiction, avatarDialogs.AvatarPanoramicAudioHandle.Value);

            var diplomaticsCursor = Snapshots.DiplomaticCursorSnapshot;
            var localDiplomaticData = Snapshots.DiplomaticSnapshot;

            var relationDetails = diplomaticsCursor.PresentationData.RelationDetails;
            var ownerToOtherRelationSummary = localDiplomaticData.PresentationData.LocalEmpireDiplomaticSummary.RelationSummaries[otherEmpireIndex];

            var localGameplayAttitude =
                ComputeCurrentGameplayAttitude(localEmpireIndex, ref ownerToOtherRelationSummary, ref relationDetails);
            localDepiction.ForceAnimationAttitude(localGameplayAttitude);

            // The other empire's attitude comes from its own summary toward the local empire, read
            // from the cursor snapshot. The local empire's attitude uses the local summary.
            var otherGameplayAttitude =
                ComputeCurrentGameplayAttitude(otherEmpireIndex, ref diplomaticsCursor.PresentationData.OtherEmpireDiplomaticSummary.RelationSummaries[localEmpireIndex],
                    ref relationDetails);
            otherDepiction.ForceAnimationAttitude(otherGameplayAttitude);

            this.currentDiplomaticDialog.State = DiplomaticDialogState.Idle;
            this.shouldPlayGreetingTransaction = true;
            this.skipNextResponse = false;
            this.transactionToPlayQueue.Clear();

            // The first check runs through DelayCall with a delay of 2 rather than immediately.
            // Later checks come from PresentationDataChanged on the diplomatic snapshot.
            DelayCall(cachedInitialDialogCheck, 2);
            localDiplomaticData.PresentationDataChanged += Presentation.PresentationAvatarController.OnDiplomaticSnapshotChanged;
        }


        /// <summary>
        /// Cancels a pending response and unbinds both slots. It marks the exchange Stopped so that
        /// OnDiplomaticSnapshotChanged ignores later changes, then unsubscribes and empties the
        /// queue.
        /// </summary>
        public void StopDialogs() {
            CancelDelayedDialogReactionIfPossible();
            localAvatar.Unbind();
            otherAvatar.Unbind();

            currentDiplomaticDialog.State = DiplomaticDialogState.Stopped;

            Snapshots.DiplomaticSnapshot.PresentationDataChanged -= Presentation.PresentationAvatarController.OnDiplomaticSnapshotChanged;

            transactionToPlayQueue.Clear();
        }


        /// <summary>
        /// Ignored while Stopped, so snapshot changes between StopDialogs and the next
        /// StartDialogBetween do nothing.
        /// </summary>
        public void OnDiplomaticSnapshotChanged() {
            if (currentDiplomaticDialog.State == (DiplomaticDialogState.Stopped)) {
                return;
            }

            CheckAgainstDialog();
        }

        /// <summary>
        /// Audio callback, reached through the global instance. End of event finishes the line
        /// through DialogEventEnded, then fires any blend-out still deferred on whichever slot is
        /// talking afterwards. Markers become subtitle and lip-sync requests.
        /// </summary>
        public void OnDialogEventCallback(object cookie, AkCallbackType callbackType, object info) {
            switch (callbackType) {
                case AkCallbackType.AK_EndOfEvent: {
                    var akEventCallbackInfo = (AkEventCallbackInfo)info;
                    this.DialogEventEnded(this, akEventCallbackInfo);

                    AvatarForDialog talkingAvatar = GetCurrentTalkingAvatar();
                    if (talkingAvatar == null) {
                        break;
                    }

                    // DialogEventEnded may already have moved the exchange on, so this checks the
                    // slot that is talking now.
                    if (talkingAvatar.HasBlendOutTriggerBeenReached) {
                        talkingAvatar.Avatar.SetAnimationTriggerOut();
                        talkingAvatar.HasBlendOutTriggerBeenReached = false;
                    }

                    break;
                }
                case AkCallbackType.AK_Marker: {
                    var akEventCallbackInfo = (AkMarkerCallbackInfo)info;
                    DialogMarkerTriggered(this, new MarkerTriggeredEventArgs(akEventCallbackInfo.playingID, akEventCallbackInfo.strLabel));
                    break;
                }
            }
        }

        /// <summary>
        /// Recomputes the local avatar's attitude from the current relation. It queues a correction
        /// if the result differs from the animator's active attitude.
        /// </summary>
        public void AdjustAttitudeIfNecessary() {
            var localEmpireIndex = this.localAvatar.EmpireIndex;
            var otherEmpireIndex = this.otherAvatar.EmpireIndex;

            var relationDetails = Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails;
            var otherToDefineRelationSummary = Snapshots.DiplomaticSnapshot.PresentationData.LocalEmpireDiplomaticSummary.RelationSummaries[otherEmpireIndex];
            var gameplayAttitude = ComputeCurrentGameplayAttitude(localEmpireIndex, ref otherToDefineRelationSummary, ref relationDetails);

            this.localAvatar.CorrectAttitude(gameplayAttitude, this.localAvatar.Avatar.AnimatorState.ActiveAttitude);
        }

        /// <summary>
        /// Starts one transaction. It records both slots' active attitudes, resolves dialog ids and
        /// variations, then plays the initiator's line, or the responder's line if the initiator
        /// has none. If neither side has a line, State stays Idle as set by FillDialogIds and
        /// nothing plays. When the other slot speaks, OnDisplayThirdPersonSubtitle is raised with
        /// true if the local side did not initiate.
        /// </summary>
        private void Play(DiplomaticTransaction transaction) {
            var initiatorAvatarReactionForDialog = transaction.InitiateByMe ? localAvatar : otherAvatar;
            var otherAvatarReactionForDialog = transaction.InitiateByMe ? otherAvatar : localAvatar;

            currentDiplomaticDialog.InitiatorDialog.CurrentAttitude = initiatorAvatarReactionForDialog.Avatar.AnimatorState.ActiveAttitude;
            currentDiplomaticDialog.OtherDialog.CurrentAttitude = otherAvatarReactionForDialog.Avatar.AnimatorState.ActiveAttitude;

            this.isPlayingAProposition = transaction.PrimaryTransactionInfo == (int) DiplomaticAction.MakeProposal || transaction.PrimaryTransactionInfo == (int) DiplomaticAction.AcceptProposal ||
                                         transaction.PrimaryTransactionInfo == (int) DiplomaticAction.InviteCallInvite || transaction.PrimaryTransactionInfo == (int) DiplomaticAction.DemandCallInvite ||
                                         transaction.PrimaryTransactionInfo == (int) DiplomaticAction.MakeCallDemands || transaction.PrimaryTransactionInfo == (int) DiplomaticAction.DeclareOperationCall ||
                                         transaction.PrimaryTransactionInfo == (int) DiplomaticAction.DeclareCrisisCall || transaction.PrimaryTransactionInfo == (int) DiplomaticAction.MakeAdvice;

            DiplomaticDialog.FillDialogIds(ref this.currentDiplomaticDialog, ref transaction);

            FillDialogVariation(ref this.currentDiplomaticDialog.InitiatorDialog, initiatorAvatarReactionForDialog);
            FillDialogVariation(ref this.currentDiplomaticDialog.OtherDialog, otherAvatarReactionForDialog);

            if (currentDiplomaticDialog.InitiatorDialog.DiplomaticDialogId != DiplomaticDialogId.Enum.None) {
                // InitiatorTalk makes GetCurrentTalkingAvatar return the slot chosen by
                // StartWithLocal.
                currentDiplomaticDialog.State = DiplomaticDialogState.InitiatorTalk;

                var talkingAvatar = GetCurrentTalkingAvatar();
                this.currentDiplomaticDialog.InitiatorDialog.Log(talkingAvatar.EmpireIndex);
                talkingAvatar.Play(ref this.currentDiplomaticDialog.InitiatorDialog.DialogVariation, this.currentDiplomaticDialog.InitiatorDialog.DestinationAttitude);
            } else if (currentDiplomaticDialog.OtherDialog.DiplomaticDialogId != DiplomaticDialogId.Enum.None) {
                currentDiplomaticDialog.State = DiplomaticDialogState.OtherRespond;

                var talkingAvatar = GetCurrentTalkingAvatar();
                this.currentDiplomaticDialog.OtherDialog.Log(talkingAvatar.EmpireIndex);
                talkingAvatar.Play(ref this.currentDiplomaticDialog.OtherDialog.DialogVariation, this.currentDiplomaticDialog.OtherDialog.DestinationAttitude);
            }

            if (this.GetCurrentTalkingAvatar() == this.otherAvatar) {
                this.OnDisplayThirdPersonSubtitle?.Invoke(transaction, transaction.InitiateByMe ? false : true);
            }
        }

        public event Action<DiplomaticTransaction, bool> OnDisplayThirdPersonSubtitle;

        /// <summary>
        /// An empty dialog id yields a default variation. A failed container or variation lookup
        /// marks the variation InvalidData, which makes AvatarForDialog.Play return without
        /// animating. In that case the fields other than Status, including DestinationAttitude,
        /// keep their previous values.
        /// </summary>
        private void FillDialogVariation(ref DiplomaticDialog.AvatarDialog dialog, AvatarForDialog avatar) {
            if (dialog.DiplomaticDialogId == DiplomaticDialogId.Enum.None) {
                dialog.DialogVariation = default(DialogVariation);
                return;
            }

            DialogContainer dialogContainer;
            if (!TryGetDialogContainer(out dialogContainer, dialog.CurrentAttitude, dialog.DiplomaticDialogId, avatar.EmpireIndex)) {
                dialog.DialogVariation.Status = DialogVariationStatus.InvalidData;
                return;
            }

            DialogVariation dialogVariation;
            if (!TryGetDialogVariation(out dialogVariation, ref dialogContainer)) {
                Diagnostics.LogWarning("No valid dialog variation for DialogContainer : " + dialogContainer.Name + ".");
                dialog.DialogVariation.Status = DialogVariationStatus.InvalidData;
                return;
            }

            dialog.DestinationAttitude = dialogContainer.DestinationAttitude;
            dialog.DialogVariation = dialogVariation;
        }

        /// <summary>
        /// Picks among the first ValidDataCount entries only. Unity's integer Random.Range excludes
        /// its upper bound, so a count of 3 yields index 0, 1 or 2. The pick is rejected if it has
        /// no audio handle or is InvalidData.
        /// </summary>
        private bool TryGetDialogVariation(out DialogVariation dialogVariation, ref DialogContainer dialogContainer) {
            dialogVariation = default(DialogVariation);

            if (dialogContainer.Variations == null || dialogContainer.Variations.Length == 0) {
                return false;
            }

            if (dialogContainer.ValidDataCount == 0) {
                return false;
            }

            int nextDialogVariationId = UnityEngine.Random.Range(0, dialogContainer.ValidDataCount);

            dialogVariation = dialogContainer.Variations[nextDialogVariationId];

            if (dialogVariation.AudioHandle.Value == null || dialogVariation.Status == DialogVariationStatus.InvalidData) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Maps the empire to its avatar, then the avatar's personality name to a sorted
        /// personality index, and reads the avatar's gender. It asks avatarDialogs for the
        /// container matching id, personality, attitude and gender. A negative empire index or an
        /// unknown personality fails; a missing container logs all five parameters.
        /// </summary>
        private bool TryGetDialogContainer(out DialogContainer dialogContainer, AvatarAnimationAttitude.Enum attitude, DiplomaticDialogId.Enum diplomaticDialogId, int majorEmpireIndex) {
            dialogContainer = default(DialogContainer);

            if (majorEmpireIndex < 0) {
                Diagnostics.LogError("Wrong majorEmpireIndex.");
                return false;
            }

            var avatarId = perMajorEmpireAvatarDiplomats[majorEmpireIndex];
            int personalityIndex;
            if (!AvatarPersonalityHelper.TryGetPersonalityDefinitionSortedIndex(avatarService.GetPersonality(avatarId).Name, out personalityIndex)) {
                return false;
            }

            var gender = avatarService.GetGender(avatarId);
            // Dialog lookup: success here depends on all four keys having a matching container.
            var success = avatarDialogs.TryGetDialogContainer(out dialogContainer, diplomaticDialogId, personalityIndex, attitude, gender);
            if (!success) {
                Diagnostics.LogError(string.Format("No valid dialog container for current parameters (reactiontrigger: {0}, personality: {1}, attitude: {2}, gender: {3}, empireIndex: {4}", diplomaticDialogId,
                    AvatarPersonalityHelper.PersonalityNames[personalityIndex], attitude, gender, majorEmpireIndex));
            }

            return success;
        }

        /// <summary>
        /// Called from DoStart. State starts as Stopped, so snapshot changes are ignored until
        /// StartDialogBetween.
        /// </summary>
        private void InitializeDialogs() {
            this.currentDiplomaticDialog.State = DiplomaticDialogState.Stopped;

            localAvatar = new AvatarForDialog();
            otherAvatar = new AvatarForDialog();
        }

        /// <summary>
        /// Unbinds each slot that exists, which stops any audio it still plays, then drops both
        /// slots.
        /// </summary>
        private void ReleaseDialogs() {
            if (localAvatar != null) {
                localAvatar.Unbind();
            }

            if (otherAvatar != null) {
                otherAvatar.Unbind();
            }

            localAvatar = null;
            otherAvatar = null;
        }

        /// <summary>
        /// Loads every lip-sync asset in the configured bundle manifest and indexes it by name.
        /// </summary>
        private void InitializeLipsync() {
            var lipSyncDataList = new List<IxlaVio.Lipsync.LipSyncData>();

            Cyrotor.Framework.Asset.AssetDatabase.LoadAllAssetsFromAssetBundleManifest(this.lipsyncDataAssetBundle, ref lipSyncDataList);
            this.InitializeLipsync(lipSyncDataList.ToArray());
        }

        /// <summary>
        /// Type.GetType resolves an unqualified name only in the calling assembly and the core
        /// library. On null, this searches each loaded assembly in turn and returns the first
        /// match, or null when no assembly has the type.
        /// </summary>
        private System.Type GetTypeFromTypeName(string typeName) {
            var type = Type.GetType(typeName);

            if (type == null) {
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies()) {
                    type = assembly.GetType(typeName, false);
                    if (type != null) {
                        break;
                    }
                }
            }

            return type;
        }

        /// <summary>
        /// Clips without phoneme data are logged and skipped. For duplicate names the first clip
        /// kept wins, and later ones are ignored without a log.
        /// </summary>
        private void InitializeLipsync(IxlaVio.Lipsync.LipSyncData[] datas) {
            this.lipSyncDatas = new Dictionary<string, IxlaVio.Lipsync.LipSyncData>();

            for (int i = 0; i < datas.Length; ++i) {
                var lipSyncData = datas[i];

                if (lipSyncData.phonemeData == null || lipSyncData.phonemeData.Length == 0) {
                    Diagnostics.LogError("LipSync Data " + lipSyncData.name + " has no phoneme");
                    continue;
                }

                if (this.lipSyncDatas.ContainsKey(lipSyncData.name)) {
                    continue;
                }

                this.lipSyncDatas.Add(lipSyncData.name, lipSyncData);
            }
        }

        /// <summary>
        /// Empties the table, so marker lookups after this find no clip.
        /// </summary>
        private void ReleaseLipSync() {
            this.lipSyncDatas.Clear();
        }

        /// <summary>
        /// InitiatorTalk maps to the slot that starts (the local slot when StartWithLocal is set),
        /// and OtherRespond maps to the opposite slot. Idle and Stopped yield null, so every caller
        /// checks for a missing talker.
        /// </summary>
        private AvatarForDialog GetCurrentTalkingAvatar() {
            switch (this.currentDiplomaticDialog.State) {
                case DiplomaticDialogState.InitiatorTalk:
                    return this.currentDiplomaticDialog.StartWithLocal ? localAvatar : otherAvatar;
                case DiplomaticDialogState.OtherRespond:
                    return this.currentDiplomaticDialog.StartWithLocal == false ? localAvatar : otherAvatar;
                case DiplomaticDialogState.Idle:
                case DiplomaticDialogState.Stopped:
                default:
                    return null;
            }
        }

        /// <summary>
        /// Mirrors GetCurrentTalkingAvatar: true only when the talking slot is the local one.
        /// </summary>
        private bool IsLocalAvatar() {
            switch (this.currentDiplomaticDialog.State) {
                case DiplomaticDialogState.InitiatorTalk:
                    return this.currentDiplomaticDialog.StartWithLocal ? true : false;
                case DiplomaticDialogState.OtherRespond:
                    return this.currentDiplomaticDialog.StartWithLocal == false ? true : false;
                case DiplomaticDialogState.Idle:
                case DiplomaticDialogState.Stopped:
                default:
                    return false;
            }
        }

        /// <summary>
        /// Handles new transactions for the pair shown by the cursor. It returns early when all
        /// transactions are acknowledged or when the local side is in Distrust and does not know
        /// the other. Otherwise it posts an order acknowledging up to count and queues the selected
        /// indexes. Then it either starts the next transaction when Idle, interrupts a line spoken
        /// by the other empire, or marks a pending response to be skipped.
        /// </summary>
        private void CheckAgainstDialog() {
            var diplomaticCursor = Snapshots.DiplomaticCursorSnapshot;
            var otherEmpireIndex = diplomaticCursor.PresentationData.OtherEmpireIndex;

            var dump = Snapshots.DiplomaticSnapshot;
            var ownerToOtherRelationSummary = dump.PresentationData.LocalEmpireDiplomaticSummary.RelationSummaries[otherEmpireIndex];
            var relationDetails = diplomaticCursor.PresentationData.RelationDetails;

            var transactions = relationDetails.Transactions;
            var count = transactions.Count;
            if (transactions.LastAcknowledgedIndex >= count) //Wait/exit, no transaction to process.
            {
                return;
            }

            // Returns before acknowledging, so these transactions stay pending for a later check.
            if (ownerToOtherRelationSummary.CurrentState == DiplomaticStateType.Distrust && !ownerToOtherRelationSummary.OwnerKnowsOther) {
                return;
            }

            var order = new Cyrotor.Mercury.Interop.OrderAcknowledgeTransactions() {
                LastTransactionIndex = count,
                OtherEmpireIndex = otherEmpireIndex
            };

            // FillTransactionQueue then scans from the LastAcknowledgedIndex of the collection
            // read above.
            SandboxManager.PostOrder(order);

            FillTransactionQueue(ref transactions);

            // From Idle, a pending delayed response is cancelled before the next queued
            // transaction starts.
            if (currentDiplomaticDialog.State == DiplomaticDialogState.Idle) {
                CancelDelayedDialogReactionIfPossible();
                DequeueNextTransaction();
                return;
            }

            AvatarForDialog talkingAvatar = GetCurrentTalkingAvatar();
            if (talkingAvatar != null) {
                // First check if poped data is for current talking avatar
                if (talkingAvatar.EmpireIndex == otherEmpireIndex) {
                    // The other empire's slot is cut off: its audio fades over
                    // fadeOutDurationInMilliseconds, its animation stops, and the next queued
                    // transaction plays at once without waiting for the end of the audio.
                    talkingAvatar.DialogFadeOut(this.fadeOutDurationInMilliseconds);
                    talkingAvatar.StopDialogAnimation();
                    DequeueNextTransaction();
                    return;
                }

                // Otherwise the current line is left to finish. A planned response is marked to be
                // skipped, so the queue resumes right after this line.
                if (currentDiplomaticDialog.OtherDialog.DiplomaticDialogId != DiplomaticDialogId.Enum.None) {
                    skipNextResponse = true;
                }
            }
        }

        /// <summary>
        /// Does nothing on an empty queue. Otherwise it reads the transaction at the dequeued index
        /// from the current cursor snapshot and plays it, so queued indexes must still be valid for
        /// that snapshot.
        /// </summary>
        private void DequeueNextTransaction() {
            if (transactionToPlayQueue.Count <= 0) {
                return;
            }

            var diplomaticCursor = Snapshots.DiplomaticCursorSnapshot;
            var relationDetails = diplomaticCursor.PresentationData.RelationDetails;
            var transactionIndex = transactionToPlayQueue.Dequeue();
            var transaction = relationDetails.Transactions[transactionIndex];
            Play(transaction);
        }

        /// <summary>
        /// Scans the unacknowledged transactions and queues at most three indexes, in this order:
        /// the latest crisis start or end, an earlier proposal-like transaction for a demand, and
        /// the single highest-weighted transaction. Ties go to the later index because the
        /// comparison uses &gt;=. The method always returns true.
        /// </summary>
        private bool FillTransactionQueue(ref DiplomaticTransactionCollection transactionCollection) {
            var lastPropositionWeightIndex = -1;

            var maxWeightIndex = -1;
            var maxWeight = 0;
            // Starting at int.MaxValue lets every type through until one is chosen. After that,
            // any type with a greater enum value than the current pick is skipped.
            var currentType = (DiplomaticTransactionType) int.MaxValue;

            var count = transactionCollection.Count;
            for (var i = transactionCollection.LastAcknowledgedIndex; i < count; ++i) {
                var transaction = transactionCollection[i];
                var transactionType = transaction.Transaction;

                if (transactionType > currentType) {
                    continue;
                }

                var weight = 0;
                switch (transactionType) {
                    // StatusChanged and AgreementMade count only when initiated locally. Other
                    // ones are skipped without a weight.
                    case DiplomaticTransactionType.StatusChanged when transaction.InitiateByMe == false:
                        continue;
                    case DiplomaticTransactionType.StatusChanged:
                        weight = 10;
                        break;
                    case DiplomaticTransactionType.AgreementMade when transaction.InitiateByMe == false:
                        continue;
                    case DiplomaticTransactionType.AgreementMade:
                        weight = 20;
                        break;
                    case DiplomaticTransactionType.ProposalMade:
                    case DiplomaticTransactionType.CallMade:
                    case DiplomaticTransactionType.DemandMade: {
                        var action = (DiplomaticAction) transaction.PrimaryTransactionInfo;

                        // Remembers the latest crisis start or end so it can be queued ahead of a
                        // different top transaction.
                        if (action == DiplomaticAction.StartCrisis || action == DiplomaticAction.EndCrisis) {
                            lastPropositionWeightIndex = i;
                        }

                        weight = this.GetWeightFor(action, transaction.InitiateByMe);
                        break;
                    }
                    case DiplomaticTransactionType.ReactionMade: {
                        var action = (DiplomaticAction) transaction.PrimaryTransactionInfo;
                        weight = this.GetWeightFor(action, transaction.InitiateByMe);
                        break;
                    }
                    case DiplomaticTransactionType.MoodMessage: {
                        var moodAttitudeOrigin = transaction.PrimaryTransactionInfo;
                        var moodAttitudeDestination = transaction.SecondaryTransactionInfo;
                        weight = this.GetWeightForMoodMessage((AIBehaviourState) moodAttitudeOrigin, (AIBehaviourState) moodAttitudeDestination);
                        break;
                    }
                    // Greetings count only while allowed and when initiated locally. GreetingsMade
                    // weighs 80 and other greeting types weigh 90.
                    case DiplomaticTransactionType.GreetingsMade when this.shouldPlayGreetingTransaction == false || transaction.InitiateByMe == false: {
                        continue;
                    }
                    case DiplomaticTransactionType.GreetingsMade: {
                        var greetingType = (DiplomaticGreetingsType) transaction.PrimaryTransactionInfo;
                        weight = this.GetGreetingWeightFor(greetingType);
                        break;
                    }
                    // An unknown type logs a warning and keeps weight 0, which still meets the
                    // starting maximum of 0.
                    default:
                        Diagnostics.LogWarning($" [Avatar] Invalid transaction type {transactionType}");
                        break;
                }

                // Example: weights 10, 110 and 100 at indexes 4, 5 and 6, with none skipped by
                // type, leave index 5 selected. A later 110 would replace it, while a weight of -1
                // never beats the starting 0.
                if (weight >= maxWeight) {
                    maxWeightIndex = i;
                    currentType = transactionType;
                    maxWeight = weight;
                }
            }

            // With nothing selected, nothing is queued, not even a crisis index.
            if (maxWeightIndex >= 0) {
                if (lastPropositionWeightIndex >= 0 && maxWeightIndex != lastPropositionWeightIndex) {
                    transactionToPlayQueue.Enqueue(lastPropositionWeightIndex);
                    shouldPlayGreetingTransaction = true;
                }

                // A demand proposal is preceded in the queue by the nearest earlier transaction
                // whose primary action is proposal-like or call-like. skipNextResponse is then
                // set, so the next initiator line to finish is not followed by its response.
                if (currentType == DiplomaticTransactionType.ProposalMade) {
                    var action = (DiplomaticAction) transactionCollection[maxWeightIndex].PrimaryTransactionInfo;

                    if (action == DiplomaticAction.DemandBorders || action == DiplomaticAction.DemandFreeAlliesHeavy || action == DiplomaticAction.DemandEndVassalage ||
                        action == DiplomaticAction.DemandVassalage || action == DiplomaticAction.DemandFreeAllies || action == DiplomaticAction.DemandInitiateSurrender) {
                        // The backward scan stops at the first match and reads each transaction's
                        // primary info as an action, whatever the transaction's type.
                        for (var i = maxWeightIndex - 1; i >= transactionCollection.LastAcknowledgedIndex; i--) {
                            var transaction = transactionCollection[i];
                            var keepFirstReactionOnly = (DiplomaticAction) transaction.PrimaryTransactionInfo;

                            if (keepFirstReactionOnly == DiplomaticAction.MakeProposal || keepFirstReactionOnly == DiplomaticAction.AcceptProposal ||
                                keepFirstReactionOnly == DiplomaticAction.InviteCallInvite || keepFirstReactionOnly == DiplomaticAction.DemandCallInvite ||
                                keepFirstReactionOnly == DiplomaticAction.MakeCallDemands || keepFirstReactionOnly == DiplomaticAction.DeclareCrisisCall ||
                                keepFirstReactionOnly == DiplomaticAction.DeclareOperationCall || keepFirstReactionOnly == DiplomaticAction.DemandCallHeavy ||
                                keepFirstReactionOnly == DiplomaticAction.MakeAdvice) {
                                transactionToPlayQueue.Enqueue(i);
                                this.skipNextResponse = true;
                                break;
                            }
                        }
                    }
                }

                transactionToPlayQueue.Enqueue(maxWeightIndex);
            }

            return true;
        }

        /// <summary>
        /// Returns -1 for a change from None to Conquest, which can never be selected because the
        /// maximum starts at 0. Any other mood change weighs 60.
        /// </summary>
        private int GetWeightForMoodMessage(AIBehaviourState sourceBehaviour, AIBehaviourState destinationBehaviour) {
            if (sourceBehaviour == AIBehaviourState.None) {
                if (destinationBehaviour == AIBehaviourState.Conquest) {
                    return -1;
                }
            }

            return 60;
        }

        /// <summary>
        /// Locally initiated actions weigh 50 whatever the action. For the other side, greetings,
        /// war, peace and demands weigh 110, and proposals, calls and advice weigh 100. Anything
        /// else gets -1, so it is never selected as the top transaction.
        /// </summary>
        private int GetWeightFor(DiplomaticAction diplomaticAction, bool initiateByMe) {
            if (initiateByMe) {
                return 50;
            }

            if (diplomaticAction == DiplomaticAction.GreetingHello || diplomaticAction == DiplomaticAction.GreetingFriendly || diplomaticAction == DiplomaticAction.GreetingFlee ||
                diplomaticAction == DiplomaticAction.DemandFreeAllies || diplomaticAction == DiplomaticAction.DemandInitiateSurrender || diplomaticAction == DiplomaticAction.GreetingLet ||
                diplomaticAction == DiplomaticAction.EndMetStatus || diplomaticAction == DiplomaticAction.DeclareWar || diplomaticAction == DiplomaticAction.DeclarePeace ||
                diplomaticAction == DiplomaticAction.DemandVassalage || diplomaticAction == DiplomaticAction.DemandEndVassalage || diplomaticAction == DiplomaticAction.DemandBorders ||
                diplomaticAction == DiplomaticAction.DemandFreeAlliesHeavy) {
                return 110;
            }

            if (diplomaticAction == DiplomaticAction.MakeCallDemands || diplomaticAction == DiplomaticAction.DeclareOperationCall || diplomaticAction == DiplomaticAction.DeclareCrisisCall ||
                diplomaticAction == DiplomaticAction.MakeAdvice || diplomaticAction == DiplomaticAction.InviteCallInvite || diplomaticAction == DiplomaticAction.MakeProposal ||
                diplomaticAction == DiplomaticAction.DemandCallInvite || diplomaticAction == DiplomaticAction.AcceptProposal) {
                return 100;
            }

            return -1;
        }

        /// <summary>
        /// Maps the relation's feedbacked state plus treaty and crisis details to an attitude.
        /// Close and Distrust are always Calm, and any unlisted state throws. Outside Annex, a
        /// requested or renewal-requested treaty is checked first and gives Calm. A Proposed treaty
        /// then gives the initiator Furious (Amicable in a non-liege Rivalry) and the other side
        /// Diplomatic; in Unmet and PirateBase an active crisis is checked before the proposal and
        /// gives Furious. Example: War with a treaty proposed by empire 2 yields Furious for empire
        /// 2 and Diplomatic for empire 0.
        /// </summary>
        private AvatarAnimationAttitude.Enum ComputeCurrentGameplayAttitude(int empireIndex, ref DiplomaticRelationSummaryInfo relationSummary, ref DiplomaticRelationDetailInfo relationDetails) {
            var diplomaticState = relationSummary.FeedbackedStateType;
            var isOwner = empireIndex == relationSummary.OwnerEmpireIndex;
            switch (diplomaticState) {
                case DiplomaticStateType.Close:
                case DiplomaticStateType.Distrust:
                    return AvatarAnimationAttitude.Enum.Calm;
                case DiplomaticStateType.Unmet:
                case DiplomaticStateType.PirateBase: {
                    if (relationDetails.TreatyInfo.PropositionInfo.Status == TreatyStatus.Requested || relationDetails.TreatyInfo.PropositionInfo.Status == TreatyStatus.RenewalRequested) {
                        return AvatarAnimationAttitude.Enum.Calm;
                    }

                    if (relationDetails.CrisisInfo.CrisisStatus != CrisisInfo.Status.None) {
                        return AvatarAnimationAttitude.Enum.Furious;
                    }

                    if (relationDetails.TreatyInfo.PropositionInfo.Status == TreatyStatus.Proposed) {
                        return relationDetails.TreatyInfo.PropositionInfo.EmpireIndexWhoInitiated == empireIndex ? AvatarAnimationAttitude.Enum.Furious : AvatarAnimationAttitude.Enum.Diplomatic;
                    }

                    return AvatarAnimationAttitude.Enum.Calm;
                }
                // Annex gives Warfare when there is no crisis. During a crisis it gives Warfare
                // only when the local side has ongoing demands and the other side has none, and
                // Calm otherwise.
                case DiplomaticStateType.Annex: {
                    if (relationDetails.CrisisInfo.CrisisStatus != CrisisInfo.Status.None) {
                        if (relationDetails.LocalOnGoingDemands.DemandIndexesCount > 0 && relationDetails.OtherOnGoingDemands.DemandIndexesCount == 0) {
                            return AvatarAnimationAttitude.Enum.Warfare;
                        }

                        return AvatarAnimationAttitude.Enum.Calm;
                    }

                    return AvatarAnimationAttitude.Enum.Warfare;
                }
                case DiplomaticStateType.Rivalry: {
                    // Only the owner side of a summary whose owner is liege gets the Diplomatic
                    // default. Every other Rivalry case defaults to Amicable.
                    if (isOwner && relationSummary.OwnerIsLiege) {
                        if (relationDetails.TreatyInfo.PropositionInfo.Status == TreatyStatus.Requested || relationDetails.TreatyInfo.PropositionInfo.Status == TreatyStatus.RenewalRequested) {
                            return AvatarAnimationAttitude.Enum.Calm;
                        }

                        if (relationDetails.TreatyInfo.PropositionInfo.Status == TreatyStatus.Proposed) {
                            return relationDetails.TreatyInfo.PropositionInfo.EmpireIndexWhoInitiated == empireIndex ? AvatarAnimationAttitude.Enum.Furious : AvatarAnimationAttitude.Enum.Diplomatic;
                        }

                        return AvatarAnimationAttitude.Enum.Diplomatic;
                    }

                    if (relationDetails.TreatyInfo.PropositionInfo.Status == TreatyStatus.Requested || relationDetails.TreatyInfo.PropositionInfo.Status == TreatyStatus.RenewalRequested) {
                        return AvatarAnimationAttitude.Enum.Calm;
                    }

                    if (relationDetails.TreatyInfo.PropositionInfo.Status == TreatyStatus.Proposed) {
                        return relationDetails.TreatyInfo.PropositionInfo.EmpireIndexWhoInitiated == empireIndex ? AvatarAnimationAttitude.Enum.Amicable : AvatarAnimationAttitude.Enum.Diplomatic;
                    }

                    return AvatarAnimationAttitude.Enum.Amicable;
                }
                case DiplomaticStateType.War: {
                    if (relationDetails.TreatyInfo.PropositionInfo.Status == TreatyStatus.Requested || relationDetails.TreatyInfo.PropositionInfo.Status == TreatyStatus.RenewalRequested) {
                        return AvatarAnimationAttitude.Enum.Calm;
                    }

                    if (relationDetails.TreatyInfo.PropositionInfo.Status == TreatyStatus.Proposed) {
                        return relationDetails.TreatyInfo.PropositionInfo.EmpireIndexWhoInitiated == empireIndex ? AvatarAnimationAttitude.Enum.Furious : AvatarAnimationAttitude.Enum.Diplomatic;
                    }

                    return AvatarAnimationAttitude.Enum.Furious;
                }
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// A marker from an event other than the talking slot's current one stops lip-sync and is
        /// dropped. Otherwise the label serves as both subtitle id and lip-sync clip name. A found
        /// subtitle raises SoundStarted, with a null Subtitle when it is not an avatar dialog
        /// subtitle, and a found clip starts lip-sync; each miss only logs a warning.
        /// </summary>
        private void DialogMarkerTriggered(object sender, MarkerTriggeredEventArgs e) {
            var talkingAvatar = GetCurrentTalkingAvatar();
            if (talkingAvatar == null) {
                return;
            }

            if (talkingAvatar.PlayingId != e.PlayingId) {
                talkingAvatar.Avatar.LipsyncStop(true);
                return;
            }

            string subtitleId = e.Label;
            SubtitleElement subtitleElement;
            AvatarDialogSubtitleElement avatarDialogSubtitleElement;
            if (Databases.GetDatabase<SubtitleElement>().TryGetValue(subtitleId, out subtitleElement)) {
                avatarDialogSubtitleElement = subtitleElement as AvatarDialogSubtitleElement;

                var args = new DiplomaticAvatarSoundsEventArgs() {
                    DialogId = talkingAvatar.PlayingId,
                    FromLocalAvatar = IsLocalAvatar(),
                    Subtitle = avatarDialogSubtitleElement,
                    Type = DiplomaticAvatarSoundsEventArgs.EventType.SoundStarted
                };

                AvatarDialogSoundChange.Invoke(this, args);
            } else {
                Diagnostics.LogWarning("There is no subtitle for " + subtitleId + ". Check the subtitle database.");
            }

            IxlaVio.Lipsync.LipSyncData lipsyncData;
            if (lipSyncDatas.TryGetValue(e.Label, out lipsyncData)) {
                talkingAvatar.Avatar.LipsyncPlay(lipsyncData);
            } else {
                Diagnostics.LogWarning("LipSyncData '" + e.Label + "' could not be found");
            }
        }

        /// <summary>
        /// Ignores callbacks for audio that is no longer the talking slot's current event.
        /// Otherwise it stops the line's animation, raises SoundStopped and marks the slot as not
        /// playing. It then queues an attitude correction from the line's destination attitude
        /// toward the one the relation now gives, and advances the exchange.
        /// </summary>
        private void DialogEventEnded(object sender, AkEventCallbackInfo e) {
            AvatarForDialog talkingAvatar = GetCurrentTalkingAvatar();
            if (talkingAvatar == null) {
                return;
            }

            if (talkingAvatar.PlayingId != e.playingID) {
                return;
            }

            talkingAvatar.StopDialogAnimation();

            var args = new DiplomaticAvatarSoundsEventArgs() {
                DialogId = e.playingID,
                FromLocalAvatar = IsLocalAvatar(),
                Type = DiplomaticAvatarSoundsEventArgs.EventType.SoundStopped
            };

            this.AvatarDialogSoundChange.Invoke(this, args);

            talkingAvatar.PlayingId = uint.MaxValue;

            // The attitude the gesture was heading to. CorrectAttitude does nothing if the
            // relation still yields it.
            var gameplayAttitude = this.currentDiplomaticDialog.State == DiplomaticDialogState.InitiatorTalk ? currentDiplomaticDialog.InitiatorDialog.DestinationAttitude : currentDiplomaticDialog.OtherDialog.DestinationAttitude;
            var relationDetails = Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails;
            var dump = Snapshots.DiplomaticSnapshot;
            // The summary is the local empire's summary toward the cursor's other empire,
            // whichever slot spoke.
            var ownerToOtherRelationSummary = dump.PresentationData.LocalEmpireDiplomaticSummary.RelationSummaries[Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex];
            var localCurrentAttitude = ComputeCurrentGameplayAttitude(talkingAvatar.EmpireIndex, ref ownerToOtherRelationSummary, ref relationDetails);

            talkingAvatar.CorrectAttitude(localCurrentAttitude, gameplayAttitude);

            CheckAgainstNextDialogPart();
        }

        /// <summary>
        /// After the initiator's line, with no response or with skipNextResponse set, the exchange
        /// goes Idle and plays the next queued transaction. Otherwise it switches to OtherRespond
        /// and plays the response now, or after the responder's diplomacy response delay. After the
        /// response, it waits while a delayed reaction is still pending, else goes Idle and
        /// dequeues. Idle and Stopped throw.
        /// </summary>
        private void CheckAgainstNextDialogPart() {
            switch (this.currentDiplomaticDialog.State) {
                case DiplomaticDialogState.InitiatorTalk: {
                    if (currentDiplomaticDialog.OtherDialog.DiplomaticDialogId == DiplomaticDialogId.Enum.None || this.skipNextResponse) {
                        currentDiplomaticDialog.State = DiplomaticDialogState.Idle;
                        skipNextResponse = false;
                        DequeueNextTransaction();
                        break;
                    }

                    currentDiplomaticDialog.State = DiplomaticDialogState.OtherRespond;
                    // GetCurrentTalkingAvatar returns the responder here, because State was just
                    // set to OtherRespond.
                    float responseDelay = GetCurrentTalkingAvatar().Avatar.GetDiplomacyResponseDelay();
                    if (responseDelay > 0.0f) {
                        this.delayedDialogReaction = DelayCall(cachedDialogReaction, responseDelay);
                    } else {
                        PlayDialogReaction();
                    }

                    break;
                }
                case DiplomaticDialogState.OtherRespond:
                    if (this.delayedDialogReaction != null && this.delayedDialogReaction.Status == AsyncStatus.Pending) {
                        return;
                    }

                    currentDiplomaticDialog.State = DiplomaticDialogState.Idle;
                    DequeueNextTransaction();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Plays the responder's line on the slot given by the current OtherRespond state. It is
        /// reached either directly or through the delayed call.
        /// </summary>
        private void PlayDialogReaction() {
            var talkingAvatar = GetCurrentTalkingAvatar();
            currentDiplomaticDialog.OtherDialog.Log(talkingAvatar.EmpireIndex);
            talkingAvatar.Play(ref this.currentDiplomaticDialog.OtherDialog.DialogVariation, this.currentDiplomaticDialog.OtherDialog.DestinationAttitude);
        }

        /// <summary>
        /// Only a pending call is cancelled; a finished or absent one is left as it is.
        /// </summary>
        private void CancelDelayedDialogReactionIfPossible() {
            if (this.delayedDialogReaction != null && this.delayedDialogReaction.Status == AsyncStatus.Pending) {
                this.delayedDialogReaction.Cancel();
            }
        }


        private int GetGreetingWeightFor(DiplomaticGreetingsType greetingType) {
            if (greetingType == DiplomaticGreetingsType.GreetingsMade) {
                return 80;
            }

            return 90;
        }

        /// <summary>
        /// Indexes the avatar table directly, so the empire index must be within the major empire
        /// count.
        /// </summary>
        public void ForceDefaultAttitude(int majorEmpireIndex) {
            avatarService.ForceDefaultAttitude(this.perMajorEmpireAvatarDiplomats[majorEmpireIndex]);
        }

        /// <summary>
        /// Bounds-checked lookup: returns null for an index outside the table, or when the table
        /// has not been built yet.
        /// </summary>
        public AvatarDepiction GetOrCreateAvatarDepiction(int majorEmpireIndex) {
            var count = this.perMajorEmpireAvatarDiplomats != null ? this.perMajorEmpireAvatarDiplomats.Length : 0;
            if (majorEmpireIndex >= 0 && majorEmpireIndex < count) {
                return this.avatarService.GetOrCreateAvatarDepiction(this.perMajorEmpireAvatarDiplomats[majorEmpireIndex], avatarService.DiplomacyTheaterName);
            }

            return null;
        }

        public void SetLocalPlayerCostumeAffinityOverride(StaticString costumeAffinity) {
            var localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
            SetCostumeAffinityOverride(localEmpireIndex, costumeAffinity);
        }

        /// <summary>
        /// A negative index is ignored; any other index selects that empire's avatar.
        /// </summary>
        public void SetCostumeAffinityOverride(int empireIndex, StaticString costumeAffinity) {
            if (empireIndex < 0) {
                return;
            }

            this.avatarService.SetCostumeAffinityOverride(perMajorEmpireAvatarDiplomats[empireIndex], costumeAffinity);
        }

        /// <summary>
        /// Waits for the avatar, session and customization services, then builds the dialog slots
        /// and lip-sync data. It creates one avatar per major empire: from the session slot's
        /// avatar summary when a slot exists at that index, otherwise a random avatar for that
        /// index. Each avatar gets its empire's costume affinity, flagged for the local empire.
        /// Registering the global instance comes last, so audio callbacks routed through it only
        /// arrive once setup is done.
        /// </summary>
        public override IEnumerator DoStart() {
            OnPresentationControllerStarting();

            yield return Services.DoWaitForBindService<IAvatarService>(x => this.avatarService = x);
            yield return Services.DoWaitForBindService<Cyrotor.Framework.Session.ISessionService>(x => this.sessionService = x);
            yield return Services.DoWaitForBindService<IAvatarCustomizationService>();

            InitializeDialogs();
            InitializeLipsync();

            ISessionSlotController sessionSlotController = sessionService.Session as ISessionSlotController;
            GameSnapshot.Data gameSnapshotData = Snapshots.GameSnapshot.PresentationData;

            var majorEmpireCount = gameSnapshotData.NumberOfMajorEmpires;
            perMajorEmpireAvatarDiplomats = new AvatarId[majorEmpireCount];
            lastAvatarCostumeAffinity = new StaticString[majorEmpireCount];

            int sessionSlotCount = sessionSlotController.Count;
            for (var majorEmpireIndex = 0; majorEmpireIndex < majorEmpireCount; ++majorEmpireIndex) {
                AvatarId avatar;
                if (majorEmpireIndex < sessionSlotCount) {
                    SessionSlot sessionSlot = sessionSlotController[majorEmpireIndex];
                    avatar = avatarService.CreateAvatar("Avatar - Slot " + majorEmpireIndex, sessionSlot.AvatarSummary, false);
                } else {
                    avatar = avatarService.CreateRandomAvatar("Avatar - Slot " + majorEmpireIndex, majorEmpireIndex, false);
                }

                this.perMajorEmpireAvatarDiplomats[majorEmpireIndex] = avatar;
                this.lastAvatarCostumeAffinity[majorEmpireIndex] = gameSnapshotData.EmpireInfo[majorEmpireIndex].AvatarCostumeAffinity;
                this.avatarService.SetCurrentCostumeAffinity(avatar, this.lastAvatarCostumeAffinity[majorEmpireIndex], majorEmpireIndex == gameSnapshotData.LocalEmpireInfo.EmpireIndex);
            }

            // Keeps costume affinities in step with the snapshot and clears the queue on turn
            // changes.
            Snapshots.GameSnapshot.PresentationDataChanged += this.PresentationDataChanged;

            this.lastAcknowledgedTurn = gameSnapshotData.CurrentTurn;

            this.cachedDialogReaction = PlayDialogReaction;
            this.cachedInitialDialogCheck = CheckAgainstDialog;

            Presentation.PresentationAvatarController = this;
            OnPresentationControllerStarted();
        }

        /// <summary>
        /// Slots are unbound, which stops their audio and drops their depictions, before the
        /// avatars are destroyed. Avatar ids that are not allocated are skipped.
        /// </summary>
        public override IEnumerator DoShutdown() {
            ReleaseLipSync();
            ReleaseDialogs();

            var avatarCount = perMajorEmpireAvatarDiplomats.Length;
            for (int i = 0; i < avatarCount; ++i) {
                if (perMajorEmpireAvatarDiplomats[i].Allocated == false) {
                    continue;
                }

                this.avatarService.DestroyAvatar(ref perMajorEmpireAvatarDiplomats[i]);
            }

            Presentation.PresentationAvatarController = null;
            avatarService = null;

            Snapshots.GameSnapshot.PresentationDataChanged -= this.PresentationDataChanged;
            this.cachedDialogReaction = null;
            this.cachedInitialDialogCheck = null;
            this.lastAcknowledgedTurn = -1;

            OnPresentationControllerShutdown();

            yield break;
        }

        /// <summary>
        /// Compares each empire's costume affinity with the last one applied and reapplies only the
        /// changes. When the turn number moves past the last seen turn, the transaction queue is
        /// emptied, so indexes queued on an earlier turn are dropped.
        /// </summary>
        private void PresentationDataChanged() {
            var gameSnapshotData = Snapshots.GameSnapshot.PresentationData;

            var majorEmpireCount = gameSnapshotData.NumberOfMajorEmpires;
            for (int majorEmpireIndex = 0; majorEmpireIndex < majorEmpireCount; ++majorEmpireIndex) {
                var avatarId = this.perMajorEmpireAvatarDiplomats[majorEmpireIndex];
                var costumeAffinity = gameSnapshotData.EmpireInfo[majorEmpireIndex].AvatarCostumeAffinity;

                if (costumeAffinity != lastAvatarCostumeAffinity[majorEmpireIndex]) {
                    lastAvatarCostumeAffinity[majorEmpireIndex] = costumeAffinity;
                    this.avatarService.SetCurrentCostumeAffinity(avatarId, costumeAffinity, gameSnapshotData.LocalEmpireInfo.EmpireIndex == majorEmpireIndex);
                }
            }

            var currentTurn = gameSnapshotData.CurrentTurn;
            if (this.lastAcknowledgedTurn < currentTurn) {
                this.transactionToPlayQueue.Clear();
                this.lastAcknowledgedTurn = currentTurn;
            }
        }

        /// <summary>
        /// Avatar id per major empire, indexed by empire index. It is sized from the game snapshot
        /// in DoStart.
        /// </summary>
        private AvatarId[] perMajorEmpireAvatarDiplomats;
        private Framework.Session.ISessionService sessionService;
        /// <summary>
        /// Last costume affinity applied per empire, used to detect changes.
        /// </summary>
        private StaticString[] lastAvatarCostumeAffinity;
        private IAvatarService avatarService;
        /// <summary>
        /// Turn at which the queue was last cleared; set to -1 after shutdown.
        /// </summary>
        private int lastAcknowledgedTurn;
    }
}

/*
 * Holds a presentation unit on a Unity object and links it to audio, empire data and ownership
 * transfer between holders. Concrete subclasses supply the safety, neighbour, pawn-container and
 * health queries. This base answers the feedback queries (position, colors, movement) by
 * delegating to the held PresentationUnit, and falls back to neutral values when no unit is held.
 * SwapPresentationUnitOwner moves a unit, its pawn transforms and its formation from one holder to
 * another, activating the new holder and deactivating the old one. Audio relies on Awake having
 * fetched the emitter and the shared audio service, and OnUpdate flushes any pending move-start
 * sound each frame.
 */
using System;
using System.Collections.Generic;
using Cyrotor.Mercury.Audio;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Audio;
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Wwise.Audio;
using Cyrotor.Wwise.Components;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
    /// <summary>
    /// If the serialized emitter field is empty, Awake falls back to
    /// GetComponent&lt;AudioEmitter&gt;, and this attribute ensures that lookup has a component to
    /// find.
    /// </summary>
    [RequireComponent(typeof(AudioEmitter))]
    public abstract class PresentationUnitHolder : PresentationEntity, IPresentationEntityFeedbackProvider
    {
        public abstract bool IsSafe();

        public abstract List<PresentationUnit> GetEnemyNeighbours(WorldPosition fromTile);

        public abstract Transform GetPawnsContainer();

        public abstract float GetHealthRatio();

        public abstract void CreatePresentationUnit();

        /// <summary>
        /// Falls back to the Unity transform when the entity's own Transform is null.
        /// </summary>
        Transform IPresentationEntityFeedbackProvider.Transform
        {
            get
            {
                return this.Transform ?? base.transform;
            }
        }

        /// <summary>
        /// Holders always report revision zero.
        /// </summary>
        int IPresentationEntityFeedbackProvider.RevisionIndex
        {
            get { return 0; }
        }

        /// <summary>
        /// Reports the pawn barycenter and facing of the held unit. The hexagon center is clamped
        /// up to ocean elevation, so a submerged tile center (for example y = -3 when
        /// OceanElevation is higher) is raised to the ocean level. With no unit, every vector is
        /// zero and hasPawn is false.
        /// </summary>
        public void GetPositionInformation(out Vector3 pos, out Vector3 direction, out Vector3 hexagonCenter, out bool hasPawn)
        {
            if (this.PresentationUnit != null)
            {
                this.PresentationUnit.GetPawnBarycenter(out pos, out direction, out hexagonCenter, out hasPawn);
                hexagonCenter.y = Mathf.Max(hexagonCenter.y, TerrainHexagonMath.OceanElevation);
            }
            else
            {
                pos = Vector3.zero;
                direction = Vector3.zero;
                hexagonCenter = Vector3.zero;
                hasPawn = false;
            }
        }

        public bool IsMoving()
        {
            return this.PresentationUnit != null && this.PresentationUnit.IsAnyPawnMoving(false);
        }

        /// <summary>
        /// Reads the three colors from the snapshot's EmpireInfo entry at the held unit's
        /// EmpireIndex. Returns false with all-white colors when the snapshot, its presentation
        /// data or the unit is missing.
        /// </summary>
        public bool GetEmpireColors(out Color primary, out Color secondary, out Color tertiary)
        {
            if (Snapshots.GameSnapshot != null && Snapshots.GameSnapshot.PresentationData != null && this.PresentationUnit != null)
            {
                primary = Snapshots.GameSnapshot.PresentationData.EmpireInfo[this.PresentationUnit.EmpireIndex].PrimaryColor;
                secondary = Snapshots.GameSnapshot.PresentationData.EmpireInfo[this.PresentationUnit.EmpireIndex].SecondaryColor;
                tertiary = Snapshots.GameSnapshot.PresentationData.EmpireInfo[this.PresentationUnit.EmpireIndex].TertiaryColor;
                return true;
            }
            primary = Color.white;
            secondary = Color.white;
            tertiary = Color.white;
            return false;
        }

        public GameObject GameObject
        {
            get
            {
                // Caches the Unity gameObject in the private field on first access and reuses it
                // afterwards.
                this.gameObject = (this.gameObject ?? base.gameObject);
                return this.gameObject;
            }
        }

        /// <summary>
        /// Returns Invalid when no emitter was assigned or found, for example when Awake skipped
        /// audio setup.
        /// </summary>
        public AudioEntityGUID AudioEntityGUID
        {
            get
            {
                if (this.audioEmitter != null)
                    return this.audioEmitter.AudioEntityGUID;
                return AudioEntityGUID.Invalid;
            }
        }

        public UnitVoiceProvider UnitVoiceProvider
        {
            get { return this.PresentationUnit.PresentationUnitDefinition.UnitVoiceProvider; }
        }

        /// <summary>
        /// Converts the new tile index into a WorldPosition and moves this entity there. This base
        /// ignores the old index and the last-tile flag.
        /// </summary>
        public virtual void OnPresentationUnitTileReached(int oldTileIndex, int newTileIndex, bool isLastTile)
        {
            WorldPosition worldPosition = new WorldPosition(newTileIndex);
            this.UpdatePosition(worldPosition);
        }

        public virtual UnitMovementType GetMovementType(ref AStarResults path)
        {
            return UnitMovementType.Walk;
        }

        /// <summary>
        /// Transfers presentationUnit from its current holder to this one. Passing null only clears
        /// this holder's unit, which is how the previous holder is released during a swap. If the
        /// unit already belongs here, the method only makes sure the pawn container exists.
        /// </summary>
        public virtual void SwapPresentationUnitOwner(PresentationUnit presentationUnit)
        {
            if (presentationUnit == null)
            {
                this.PresentationUnit = null;
                return;
            }
            // Creates this holder's pawn container if it does not exist yet, before pawns are
            // reparented into it below.
            this.InstantiatePawnsContainer();
            PresentationUnitHolder presentationEntityHolder = presentationUnit.PresentationEntityHolder;
            if (presentationEntityHolder == this)
            {
                return;
            }
            // Links are set in both directions before the old holder is cleared, so the unit
            // already points here when the old holder drops its reference.
            this.PresentationUnit = presentationUnit;
            presentationUnit.PresentationEntityHolder = this;
            this.GameObject.SetActive(true);
            presentationEntityHolder.SwapPresentationUnitOwner(null);
            Transform pawnsContainer = this.GetPawnsContainer();
            // Moves every pawn transform from the old holder's container into this holder's
            // container.
            foreach (Transform transform in presentationEntityHolder.GetPawnsContainer().GetChildren())
            {
                transform.SetParent(pawnsContainer);
            }
            // IsInBattle still holds the state from before this swap, so a unit coming out of
            // battle has every sub-pawn animator reset to speed 1.
            if (presentationUnit.IsInBattle && presentationUnit.Pawns != null)
            {
                int count = presentationUnit.Pawns.Count;
                for (int i = 0; i < count; i++)
                {
                    PresentationPawn presentationPawn = presentationUnit.Pawns[i];
                    for (int j = 0; j < presentationPawn.SubPawnCount; j++)
                    {
                        presentationPawn.SubPawns[j].PawnAnimator.Speed = 1f;
                    }
                }
            }
            // The new holder takes the old holder's rotation, and the formation is reattached at
            // this holder's origin with no local rotation so that it follows this holder.
            this.Transform.rotation = presentationEntityHolder.Transform.rotation;
            presentationUnit.Formation.Transform.SetParent(this.Transform);
            presentationUnit.Formation.Transform.localPosition = Vector3.zero;
            presentationUnit.Formation.Transform.localEulerAngles = Vector3.zero;
            // The unit counts as in battle only when its new holder is a PresentationBattleUnit.
            presentationUnit.IsInBattle = (this is PresentationBattleUnit);
            // The old holder is hidden last, after its pawns and formation have moved out of it.
            presentationEntityHolder.GameObject.SetActive(false);
        }

        public virtual bool CanPawnsPlayIdleAltAnimation()
        {
            return true;
        }

        public virtual bool CanPawnsEnterFightAnimationState()
        {
            return false;
        }

        public virtual bool CanUnitFaceEnemy()
        {
            return false;
        }

        public virtual bool ShouldUseFormationBehaviour()
        {
            return false;
        }

        public virtual bool IsLockedByOrder()
        {
            return false;
        }

        public virtual bool IsDelayedByBattle()
        {
            return false;
        }

        public virtual bool IsRangedUnit()
        {
            return false;
        }

        public bool IsCavalryUnit()
        {
            return this.PresentationUnit != null && this.PresentationUnit.IsCavalryUnit();
        }

        public virtual bool IsImmobileUnit()
        {
            return false;
        }

        public virtual AnimationMetaState GetPreferredFightAnimationMetaState()
        {
            return AnimationMetaState.Melee;
        }

        public virtual float GetTimescale()
        {
            return 1f;
        }

        /// <summary>
        /// Marks the rumble start as pending and tries to play it at once. If the emitter is not
        /// initialized yet, OnUpdate retries each frame until it is.
        /// </summary>
        public void DoBeginMoveAudio()
        {
            this.doBeginMoveAudio = true;
            this.UpdateBeginMoveAudio();
        }

        /// <summary>
        /// Stops the rumble started by DoBeginMoveAudio.
        /// </summary>
        public void EndMoveAudio()
        {
            this.audioEmitter.PostEvent(this.stopRumbleAudioEvent.Value);
        }

        /// <summary>
        /// Only units owned by the local empire speak. The voice event carries the unit's voice
        /// provider, the combined gender filter of its pawns and this emitter's GUID.
        /// </summary>
        public void PlayUnitVoice(UnitVoiceKey unitVoiceKey)
        {
            if (this.PresentationUnit == null || this.PresentationUnit.EmpireIndex != Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex)
                return;

            UnitVoiceParameters param = new UnitVoiceParameters(unitVoiceKey, this.UnitVoiceProvider, this.GetUnitVoiceGenderFilter(), this.AudioEntityGUID);
            audioModulesService.SendAudioEvent(AudioEvents.UnitVoice, param);
        }

        public void UpdateAudioAccordingToVisualStatus(PresentationVisualStatus visualStatus)
        {
            if (!this.audioEmitter.Initialized)
                return;

            // Dead or hidden units set the visibility parameter to 0; every other status sets it
            // to 1.
            this.audioEmitter.SetRTPCValue(visibilityRtpcReference.Value, (visualStatus == PresentationVisualStatus.Dead || visualStatus == PresentationVisualStatus.Hidden) ? 0.0f: 1.0f);
        }

        /// <summary>
        /// Advances the held unit first, then flushes any pending move-start audio.
        /// </summary>
        internal virtual void OnUpdate()
        {
            this.PresentationUnit?.OnUpdate();
            this.UpdateBeginMoveAudio();
        }

        internal virtual void OnLateUpdate()
        {
            this.PresentationUnit?.OnLateUpdate();
        }

        protected override void Awake()
        {
            base.Awake();
            // Subclasses turn off audio setup by clearing initializeAudio. The audio service is
            // static, so the first holder to wake fetches it for all holders.
            if (!initializeAudio)
                return;

            if (this.audioEmitter == null)
                this.audioEmitter = this.GetComponent<AudioEmitter>();

            if (audioModulesService == null)
                audioModulesService = (IAudioModulesService)Framework.Services.GetService<IAudioService>();
        }

        /// <summary>
        /// ORs together the voice gender flags of every pawn definition, so a unit mixing pawns of
        /// two genders yields both flags. A unit with no pawns yields zero.
        /// </summary>
        protected virtual UnitVoiceGender GetUnitVoiceGenderFilter()
        {
            UnitVoiceGender unitVoiceGender = (UnitVoiceGender)0;
            int count = this.PresentationUnit.Pawns.Count;
            for (int i = 0; i < count; i++)
            {
                unitVoiceGender |= this.PresentationUnit.Pawns[i].Definition.UnitVoiceGender;
            }
            return unitVoiceGender;
        }

        protected void InstantiatePawnsContainer()
        {
            if (this.pawnsContainer == null)
            {
                // The container is created as a sibling of this holder: it shares the holder's
                // parent, position and rotation.
                this.pawnsContainer = UnityEngine.Object.Instantiate<Transform>(this.pawnsContainerPrefab, this.Transform.position, this.Transform.rotation, this.Transform.parent);
                this.pawnsContainer.name = "Pawns Container of " + this.name;
            }
        }

        /// <summary>
        /// Plays the stealth reveal at most once per turn and tile, and logs an error instead of
        /// playing when the unit definition has no sound referenced.
        /// </summary>
        protected void PlayStealthRevealSound()
        {
            if (!audioEmitter.Initialized)
                return;
 
            int currentTurn = Snapshots.GameSnapshot.PresentationData.CurrentTurn;

            // The last turn starts at -1, so the first call of any turn plays. A second call in
            // the same turn plays only if the unit has moved.
            if (this.lastTurnStealthRevealWasPlayed < currentTurn || this.lastPositionStealthRevealWasPlayed != this.WorldPosition)
            {
                lastTurnStealthRevealWasPlayed = currentTurn;
                this.lastPositionStealthRevealWasPlayed = WorldPosition;

                AudioEventHandleReference stealthRevealSound = PresentationUnit.PresentationUnitDefinition.StealthRevealAudioEvent;
                if (stealthRevealSound.Value != null)
                {
                    audioEmitter.PostEvent(stealthRevealSound.Value);
                }
                else
                {
                    Diagnostics.LogError(string.Format("[Audio] Presentation unit '{0}' has no stealth reveal sound referenced.",
                                         PresentationUnit.PresentationUnitDefinition.Name));
                }
            }
        }

        private void UpdateBeginMoveAudio()
        {
            if (!this.doBeginMoveAudio || !this.audioEmitter.Initialized)
                return;

            // Sets the pawn-count parameter to the number of pawns (4 pawns gives 4) before
            // posting the rumble. Clearing the flag afterwards makes each DoBeginMoveAudio play
            // the rumble only once.
            this.audioEmitter.SetRTPCValue(this.pawnsRatioAudioRTPC.Value, (float) this.PresentationUnit.Pawns.Count);
            this.audioEmitter.PostEvent(this.playRumbleAudioEvent.Value);
            this.doBeginMoveAudio = false;
        }
        
        /// <summary>
        /// The unit this holder currently presents; null once the holder has been released by a
        /// swap.
        /// </summary>
        public PresentationUnit PresentationUnit;

        [SerializeField]
        protected Transform pawnsContainerPrefab;

        /// <summary>
        /// Created lazily by InstantiatePawnsContainer.
        /// </summary>
        protected Transform pawnsContainer;

        private static IAudioModulesService audioModulesService;

        [SerializeField]
        private AudioEventHandleReference playRumbleAudioEvent;

        [SerializeField]
        private AudioEventHandleReference stopRumbleAudioEvent;

        [SerializeField]
        private AudioGameParameterHandleReference pawnsRatioAudioRTPC;

        /// <summary>
        /// Shared by every holder; used only to report visibility in
        /// UpdateAudioAccordingToVisualStatus.
        /// </summary>
        private static AudioGameParameterHandleReference visibilityRtpcReference = new AudioGameParameterHandleReference(new Framework.Guid("340ede10b4faa874c94a297decab78e9"));

        [SerializeField]
        private AudioEmitter audioEmitter;

        /// <summary>
        /// Set by DoBeginMoveAudio and cleared once the rumble has been posted.
        /// </summary>
        private bool doBeginMoveAudio;

        /// <summary>
        /// Subclasses clear this in their constructor to skip audio setup in Awake.
        /// </summary>
        protected bool initializeAudio = true;

        private int lastTurnStealthRevealWasPlayed = -1;

        private WorldPosition lastPositionStealthRevealWasPlayed;

        /// <summary>
        /// Backing cache for the GameObject property.
        /// </summary>
        private GameObject gameObject;
    }
}

/*
 * Builds one presentation pawn from a PresentationPawnDefinition under a generated child holder,
 * in the editor and in play mode, and drives its animation state machines from inspector fields.
 * Load sets up the holder, a one-cell formation dummy and a terrain elevation companion. After
 * that, each Update calls RefreshContentIFN, which compares three revision counters to decide when
 * to reload the definition and rebuild the pawn. In play mode, UpdateAnimation compares the
 * inspector fields with last frame's copies and stops, starts or restarts state machines. The
 * component also answers feedback, impact and projectile queries for its own sub pawns. Prefab and
 * controller references are static, so every tester shares them.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Asset;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Fx.HgFx;
using Cyrotor.Mercury.Data.Presentation;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.Terrain.Extensions;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Animation;
using Cyrotor.Graphics;
using Cyrotor.Graphics.Tools;

using Guid = Cyrotor.Framework.Guid;

namespace Cyrotor.Mercury.Presentation
{
    /// <summary>
    /// Update, OnEnable and OnDisable also run in the editor. Only the animation step is limited to
    /// play mode, through the isPlaying check in Update.
    /// </summary>
    [ExecuteInEditMode]
    public class PawnTester : LoadableBehaviour, IAlterationImpactInfoProvider, IPresentationEntityFeedbackProvider, IAlterationFireProjectileInfoProvider
    {
        /// <summary>
        /// HasAnimationCapability matches these names as strings against PawnAnimationCapability,
        /// so renaming a member changes which capability gets checked. The one exception is Attack
        /// on a pawn with RLUDS flags.
        /// </summary>
        public enum ActiveAnimationEnum
        {
            Idle,
            Attack,
            Defense,
            Hit,
            Death,
            Move,
            Charge
        }

        public enum MovementTypeEnum
        {
            Strafe,
            Walk,
            Jog,
            Run
        }

        /// <summary>
        /// Each value maps to a meta state plus a fighting sub state. Safe maps to Safe, the two
        /// Clash values to Clash and the two Prepared values to Prepared. The Fighting or Pending
        /// suffix sets the sub state.
        /// </summary>
        public enum PassiveAnimationEnum
        {
            Safe,
            ClashFighting,
            ClashPending,
            PreparedFighting,
            PreparedPending
        }
        /// <summary>
        /// Serialized by value as the PawnData field. Methods that change its fields only take
        /// effect when called directly on PawnData, not on a copy of the struct.
        /// </summary>
        [Serializable]
        public struct SubPawnHolder
        {
            public PresentationPawn Pawn;
            public PresentationPawnDefinition Definition;
            public PresentationUnit PresentationUnit;
            /// <summary>
            /// Attachment content hash of the definition the pawn was last built from. It is zero
            /// after Clear, and NeedRefresh compares against it.
            /// </summary>
            private uint currentContenHash;

            public Transform GetTransform()
            {
                return Pawn?.Transform;
            }

            /// <summary>
            /// Does nothing until a definition is assigned. RefreshContentIFN and
            /// ResolveDependencies reach this through the tester's wrapper, once per data revision.
            /// </summary>
            public void LoadPresentationPawnAbstractDefinition()
            {
                if (Definition != null)
                {
                    PresentationPawnDefinitionLoader.LoadPresentationPawnDefinition(Definition);
                }
            }

            /// <summary>
            /// DestroyImmediate is used because deferred Destroy cannot run in edit mode.
            /// Definition is kept so that Refresh can rebuild from it.
            /// </summary>
            public void Clear()
            {
                if (Pawn != null)
                {
                    DestroyImmediate(Pawn.gameObject);
                    Pawn = null;
                }
                currentContenHash = 0;
                PresentationUnit = null;
            }

            /// <summary>
            /// With no pawn this is false, so a missing pawn never triggers a rebuild. A definition
            /// that is null or destroyed counts as hash 0 through Unity's bool conversion. If its
            /// attachments are edited, the hash no longer matches and RefreshContentIFN calls
            /// ForceRefresh.
            /// </summary>
            public bool NeedRefresh()
            {
                if (Pawn != null)
                {
                    return (Definition ? Definition.AttachementContentHash() : (uint)0) != currentContenHash;
                }
                return false;
            }

            /// <summary>
            /// Calls Clear first so repeated refreshes never stack pawns. It then loads the static
            /// prefabs if needed, makes sure the shared controllers exist in play mode, and
            /// instantiates a new pawn under the holder. Last, it records the content hash so
            /// NeedRefresh stays false until the definition changes again.
            /// </summary>
            public void Refresh(PresentationUnitHolder holder, PresentationUnitFormationDummy dummy, PawnTester pawnTester, Color empirePrimaryColor, Color empireSecondaryColor, Color empireTertiaryColor)
            {
                Clear();
                if (Definition == null)
                {
                    return;
                }

                // The prefab reference is static, so it loads once and every PawnTester reuses it.
                if (pawnPrefab == null)
                {
                    pawnPrefab = AssetDatabase.TryLoadAsset<GameObject>(new Guid("0200fde9a17c4a741ac41e3c2df845f8"), null)?.GetComponent<PresentationPawn>();
                }

                if (choreographyPrefab == null)
                {
                    choreographyPrefab = AssetDatabase.TryLoadAsset<GameObject>(new Guid("6595b38d634776d4b8d98e7d1dd1b9ec"), null)?.GetComponent<PresentationChoreographyController>();
                }

                // Only created in play mode when no global choreography controller exists. Its
                // start coroutine runs on the holder, so it depends on that holder staying alive.
                if (Presentation.PresentationChoreographyController == null && UnityEngine.Application.isPlaying)
                {
                    PresentationChoreographyController newChoreography = Instantiate(choreographyPrefab);
                    holder.StartCoroutine(newChoreography.DoStart());
                }

                // The static worldController field, together with the global check, limits testers
                // to creating one world controller per domain.
                if (worldController == null && Presentation.PresentationWorldController == null && UnityEngine.Application.isPlaying)
                {
                    worldController = new GameObject("PresentationWorldController").AddComponent<PresentationWorldController>();
                    worldController.MaximumNumberOfColumnsPerPatch = 4;
                    holder.StartCoroutine(worldController.DoStart());
                }

                // Clear has just reset PresentationUnit, so this branch builds a new unit on every
                // refresh. The `as` cast gives a null UnitDefinition when the referenced
                // constructible is some other type.
                if (PresentationUnit == null)
                {
                    PresentationUnitDefinition presentationUnitDefinition = Definition.PresentationUnitDefinition.GetDatatableElement<PresentationUnitDefinition>();
                    PresentationUnit = new PresentationUnit(holder, -1)
                    {
                        PresentationUnitDefinition = presentationUnitDefinition,
                        UnitDefinition = presentationUnitDefinition.UnitDefinitionReference.GetDatatableElement<ConstructibleDefinition>() as UnitDefinition
                    };
                }

                Pawn = PresentationPawn.InstantiatePawn(
                    pawnPrefab,
                    holder.transform,
                    Definition,
                    PresentationUnit,
                    dummy,
                    false);

                // Must come after instantiation, because both calls walk the new pawn's sub pawns.
                InitializePawnForTester(pawnTester);
                RefreshEmpireColor(empirePrimaryColor, empireSecondaryColor, empireTertiaryColor);

                // Read from Pawn.Definition, so NeedRefresh compares against the definition the
                // pawn actually used.
                currentContenHash = Pawn.Definition.AttachementContentHash();
            }

            /// <summary>
            /// Applies the three colors to every sub pawn and does nothing without a pawn. Update
            /// calls it again whenever the palette's default-color revision changes.
            /// </summary>
            public void RefreshEmpireColor(Color empirePrimaryColor, Color empireSecondaryColor, Color empireTertiaryColor)
            {
                if (Pawn == null)
                {
                    return;
                }
                for (int subPawnIterator = 0; subPawnIterator < Pawn.SubPawnCount; subPawnIterator++)
                {
                    Pawn.SubPawns[subPawnIterator].SetEmpireColor(empirePrimaryColor, empireSecondaryColor, empireTertiaryColor);
                }
            }

            /// <summary>
            /// Tests the ray only against the pawn's sphere collider, with unlimited length.
            /// Returns false when there is no pawn or no collider, and the hit details are dropped.
            /// </summary>
            public bool IntersectRay(ref Ray ray)
            {
                if (Pawn?.SphereCollider == null)
                {
                    return false;
                }
                RaycastHit raycastHit;
                return Pawn.SphereCollider.Raycast(ray, out raycastHit, float.MaxValue);
            }

            /// <summary>
            /// Sends each sub pawn's projectile and impact queries back to this tester. The idle
            /// alternate state machine is stopped with looping turned off, so it does not restart
            /// by itself.
            /// </summary>
            private void InitializePawnForTester(PawnTester pawnTester)
            {
                for (int subPawnIterator = 0; subPawnIterator < Pawn.SubPawnCount; subPawnIterator++)
                {
                    Pawn.SubPawns[subPawnIterator].AlterationFireProjectileInfoProvider = pawnTester;
                    Pawn.SubPawns[subPawnIterator].AlterationImpactInfoProvider = pawnTester;
                }
                Pawn.IdleAltFSM.DoesLoop = false;
                Pawn.IdleAltFSM.Stop();
                Pawn.gameObject.SetActive(true);
            }
        }
        public enum GUIBehaviourEnum
        {
            Never,
            Always,
            WhenSelected
        }

        /// <summary>
        /// Names of the private serialized fields below. nameof keeps them in step with renames, so
        /// other code can address these fields by string.
        /// </summary>
        public static string FlightDistanceName = nameof(flightDistance);
        public static string HitAltitudeName = nameof(hitAltitude);
        public static string TargetName = nameof(target);
        private static Guid feedbackTypeToFxInstanceAssetGuid = new Guid("21132b9f0385d164d8e30f732879752d");

        /// <summary>
        /// Every inspector field from here to MovementRadius is compared each frame against its
        /// previous* copy in UpdateAnimation. Only a difference triggers work.
        /// </summary>
        [HgFxEnumMultiButtonProperty(typeof(ActiveAnimationEnum), HgFxEnumMultiButtonPropertyAttribute.BehaviourEnum.SwitchAndSetField)]
        public ActiveAnimationEnum ActiveAnimation;
        [HgFxEnumMultiButtonProperty(typeof(UnitMovementType), HgFxEnumMultiButtonPropertyAttribute.BehaviourEnum.SwitchAndSetField)]
        public UnitMovementType MovementType = UnitMovementType.Run;
        [HgFxEnumMultiButtonProperty(typeof(PassiveAnimationEnum), HgFxEnumMultiButtonPropertyAttribute.BehaviourEnum.Switch)]
        public PassiveAnimationEnum PassiveAnimation;
        /// <summary>
        /// Values above 1 survive only if the pawn has continuous variation capability. Otherwise
        /// UpdateAnimation clamps them back to 1.
        /// </summary>
        [Range(0f, 1.5f)]
        public float AnimationVariation = 0.5f;
        /// <summary>
        /// The 0–4 range matches the modulo-5 cycling in RestartAnimation and SetNextRLUDS. In
        /// attack mode with RLUDS, the value is also used as a bit index (1 &lt;&lt;
        /// AnimationChoice).
        /// </summary>
        [Range(0, 4)]
        public int AnimationChoice;
        public bool CycleChoice = true;
        public bool UseAltAttack;
        public bool IsFrontHit;
        public bool IsFromCharge;
        /// <summary>
        /// UpdateAnimation keeps this and MovementType in step both ways. Changing the type sets
        /// the matching speed, and changing the speed sets the matching type.
        /// </summary>
        [Range(0f, 1f)]
        public float SpeedPercentage = 0.75f;
        /// <summary>
        /// Added to the pawn's half radius and the choreography minimum distance to size the
        /// movement loop. Changing it drops the cached path.
        /// </summary>
        [Range(1, 6)]
        public int MovementRadius = 2;
        /// <summary>
        /// Stored as an int so RefreshContentIFN can set it to -1 after a rebuild. That value can
        /// never equal a real passive animation, so the meta state is reapplied on the next frame.
        /// </summary>
        private int previousPassiveAnimation;
        private ActiveAnimationEnum previousActiveAnimation;
        /// <summary>
        /// Starts as Unknown, which differs from any chosen type, so the first Move frame always
        /// goes through the movement-type branch.
        /// </summary>
        private UnitMovementType previousMovementType = UnitMovementType.Unknown;
        private float previousSpeedPercentage;
        private int previousMovementRadius;
        private bool canChangeMetaState;
        /// <summary>
        /// Set by the completion callback. UpdateAnimation clears it and restarts the animation
        /// once the pawn reports no running animation state machine.
        /// </summary>
        private bool restartAnimationOnUpdate;
        /// <summary>
        /// Hashes of events started with instant false and not yet ended. Because it is a set,
        /// starting the same event twice still needs only one EndEvent.
        /// </summary>
        private HashSet<int> runningEvents = new HashSet<int>();
        /// <summary>
        /// Cached closed loop around the start position. Null forces StartInfiniteMovement to
        /// rebuild it, and UpdateAnimation appends the same list again to keep the pawn moving.
        /// </summary>
        private List<Vector3> movementPoints;
        /// <summary>
        /// Where Move restores the pawn when it completes or is replaced by an animation other than
        /// Charge.
        /// </summary>
        private Vector3 positionBeforeMovement;
        private NameToGuidPairTable feedbackTypeToFxInstance;
        [NonSerialized]
        private ConstHexBufferProvider constHexBufferProvider;
        [SerializeField]
        private float flightDistance = 10f;
        [SerializeField]
        private float hitAltitude = 0f;
        [SerializeField]
        private PawnTester target = null;
        [NonSerialized]
        private ITerrainPickingService terrainPickingService;
        /// <summary>
        /// Only the world map provider lookup uses this context. Every other service here is
        /// fetched from context 0.
        /// </summary>
        [NonSerialized]
        [Cyrotor.Graphics.RenderContext.RenderContextAttribute]
        private int renderContext;
        [NonSerialized]
        private IWorldMapProvider worldMapProvider;

        [HgFxEnumMultiButtonProperty(typeof(PresentationVisualStatus), HgFxEnumMultiButtonPropertyAttribute.BehaviourEnum.Switch)]
        public PresentationVisualStatus VisualStatus;
        public bool ChainVisualStatus;
        [SerializeField]
        [HgFxEnumMultiButtonProperty(typeof(GUIBehaviourEnum), HgFxEnumMultiButtonPropertyAttribute.BehaviourEnum.SwitchAndSetField)]
        private GUIBehaviourEnum showMainPawnName = GUIBehaviourEnum.WhenSelected;
        private PresentationVisualStatus currentVisualStatus;
        public SubPawnHolder PawnData;
        private static PresentationPawn pawnPrefab;
        private static PresentationChoreographyController choreographyPrefab;
        private static PresentationWorldController worldController;

        /// <summary>
        /// dataRevisionIndex goes up on OnEnable and ForceRefresh. loadedRevisionIndex marks the
        /// revision whose definition was loaded, and displayedRevisionIndex the one the pawn was
        /// built for. The start values 1, 0 and 0 make the first pass both load and build, and
        /// Unload restores them.
        /// </summary>
        [NonSerialized]
        private int dataRevisionIndex = 1;
        [NonSerialized]
        private int loadedRevisionIndex = 0;
        [NonSerialized]
        private int displayedRevisionIndex = 0;

        [NonSerialized]
        private TerrainElevationResolverCompanion terrainElevationResolverCompanion;
        [NonSerialized]
        private CameraGraphicService cameraGraphicService;

        private PresentationUnitHolderTester unitHolder;
        private PresentationUnitFormationDummy fakeDummy;

        /// <summary>
        /// Last palette default-color revision that was applied. Starting at 0 makes the first
        /// mismatch recolor the pawn.
        /// </summary>
        private int characterPaletteColorEntriesEmpireColorRevisionIndex;
        

        /// <summary>
        /// Runs each play-mode frame after the content refresh. First it handles a pending restart,
        /// then compares inspector fields with last frame's copies, then pushes variation values,
        /// and finally ticks the pawn and the global animation sequencer.
        /// </summary>
        private void UpdateAnimation()
        {
            PresentationPawn pawn = PawnData.Pawn;
            if (pawn == null)
            {
                return;
            }

            if (restartAnimationOnUpdate)
            {
                AbstractAnimationStateMachine animStateMachine = ActiveAnimation == ActiveAnimationEnum.Charge ? pawn.MovementFSM : null;
                // A pending restart waits until no animation state machine is running. The return
                // skips change detection for this frame.
                if (!pawn.IsAnyAnimationFSMRunning(animStateMachine))
                {
                    restartAnimationOnUpdate = false;
                    RestartAnimation();
                    return;
                }
            }

            // changes detection
            if (MovementRadius != previousMovementRadius)
            {
                // Dropping the path makes the next StartInfiniteMovement rebuild it with the new
                // radius. The pawn is only restarted if it is currently moving.
                movementPoints = null;
                if (ActiveAnimation == ActiveAnimationEnum.Move)
                {
                    RestartAnimation();
                }
            }

            // Skipped for pawns without any meta-state capability bit. For example, ClashPending
            // sets the Clash meta state with the sub state set to not fighting.
            if ((int)PassiveAnimation != previousPassiveAnimation && (pawn.AnimationCapabilitiesAll & PawnAnimationCapability.MetaStateMask) != 0)
            {
                AnimationMetaState metaState = GetMetaStateFromPassiveAnimation(PassiveAnimation);
                if (metaState != pawn.AnimationMetaState)
                {
                    pawn.SetAnimationMetaState(metaState);
                }
                if (metaState != AnimationMetaState.Safe)
                {
                    bool isFighting = PassiveAnimation == PassiveAnimationEnum.ClashFighting || PassiveAnimation == PassiveAnimationEnum.PreparedFighting;
                    pawn.SetAnimationSubState(isFighting);
                }
            }

            // StartAnimation reads previousActiveAnimation to decide which state machines to stop.
            // That is why the snapshot below must be taken after this call.
            if (ActiveAnimation != previousActiveAnimation)
            {
                StartAnimation();
            }
            else if (ActiveAnimation == ActiveAnimationEnum.Move)
            {
                if (MovementType != previousMovementType)
                {
                    // Setting SpeedPercentage here, or MovementType in the next branch, is a
                    // derived change. The snapshots below are taken in the same frame, so next
                    // frame does not treat it as a new edit.
                    pawn.MovementFSM.ChangeMovementType(MovementType);
                    SpeedPercentage = UnitMovementHelper.GetRunSpeedPercentage(MovementType);
                    if (previousMovementType == UnitMovementType.BankingLeft || MovementType == UnitMovementType.BankingLeft)
                    {
                        RestartAnimation();
                    }
                }
                else if (SpeedPercentage != previousSpeedPercentage)
                {
                    pawn.MovementFSM.ChangeSpeedPercentage(SpeedPercentage);
                    MovementType = UnitMovementHelper.GetSafeMovementType(SpeedPercentage);
                }
                else if(pawn.MovementFSM.CurrentSegmentIndex >= pawn.MovementFSM.SegmentInfos.Length - 2)
                {
                    pawn.AppendPath(movementPoints);
                }
            }
            // Snapshots of this frame's values, compared against on the next frame.
            previousPassiveAnimation = (int)PassiveAnimation;
            previousActiveAnimation = ActiveAnimation;
            previousMovementType = MovementType;
            previousSpeedPercentage = SpeedPercentage;
            previousMovementRadius = MovementRadius;

            // Applied after the snapshots, so a clamp from 1.5 down to 1 does not count as a
            // change.
            if (AnimationVariation > 1f && (pawn.AnimationCapabilitiesAll & PawnAnimationCapability.VariationContinuous) == 0)
            {
                AnimationVariation = 1;
            } 

            // The same variation value drives idle and movement variation on every sub pawn.
            pawn.SetAnimationFloat(AnimationVariableNames.VariationIdle, AnimationVariation, pawn.SubPawns, pawn.SubPawnCount);
            pawn.SetAnimationFloat(AnimationVariableNames.VariationMovement, AnimationVariation, pawn.SubPawns, pawn.SubPawnCount);

            pawn.OnUpdate();

            Presentation.PresentationAnimationController.AnimationSequencer.UpdateAnimation();
        }

        /// <summary>
        /// If the pawn lacks the capability, ActiveAnimation is set back to the previous value, so
        /// the next frame sees no change. Otherwise it stops the state machines of the previous
        /// animation, starts the new ones with OnAnimationCompleted as the callback, then re-reads
        /// the passive field from the pawn's actual meta state.
        /// </summary>
        private void StartAnimation()
        {
            PresentationPawn pawn = PawnData.Pawn;

            if (!HasAnimationCapability(pawn, ActiveAnimation))
            {
                Diagnostics.LogError($"{pawn.name} is not compatible with {ActiveAnimation} animation");
                ActiveAnimation = previousActiveAnimation;
                return;
            }

            // Going from Move to Charge keeps the movement running, because Charge rides on the
            // existing path. Any other switch away from Move stops movement and puts the pawn back
            // at its start position, facing 180 degrees about the vertical axis.
            if (previousActiveAnimation == ActiveAnimationEnum.Move && ActiveAnimation != ActiveAnimationEnum.Charge)
            {
                pawn.StopMovement();
                pawn.Transform.position = positionBeforeMovement;
                pawn.Transform.eulerAngles = Vector3.up * 180;
            }
            else if(previousActiveAnimation == ActiveAnimationEnum.Charge)
            {
                pawn.StopMovement();
                pawn.ChargeFSM.Stop();
            }
            else if (previousActiveAnimation == ActiveAnimationEnum.Attack)
            {
                pawn.AttackFSM.Stop();
                pawn.RludsFSM.Stop();
            }
            else if (previousActiveAnimation == ActiveAnimationEnum.Defense)
            {
                pawn.RludsFSM.Stop();
            }
            else if (previousActiveAnimation == ActiveAnimationEnum.Hit)
            {
                pawn.ProtectFSM.Stop();
                pawn.HitFSM.Stop();
            }

            if (ActiveAnimation == ActiveAnimationEnum.Attack)
            {
                if ((pawn.RLUDS & RLUDSFlag.Mask) != 0)
                {
                    // When entering Attack from another animation, the choice resets to 0 and then
                    // moves to the first bit that is set in the pawn's RLUDS flags.
                    if (previousActiveAnimation != ActiveAnimationEnum.Attack)
                    {
                        AnimationChoice = 0;
                        SetNextRLUDS(pawn);
                    }
                    pawn.SetAnimationSubState(true);
                    pawn.SetAnimationMetaState(AnimationMetaState.Clash);
                    pawn.RludsFSM.Start(null, true, false, AnimationChoice, -1, false, null, OnAnimationCompleted);
                }
                else
                {
                    // The sub state is forced to fighting only when the passive state is Safe.
                    // Other passive states keep the sub state they already have.
                    if (PassiveAnimation == PassiveAnimationEnum.Safe)
                    {
                        pawn.SetAnimationSubState(true);
                    }
                    int choice = (pawn.AnimationCapabilitiesAllFighters & PawnAnimationCapability.AttackVariationContinuous) != 0 ? 99 : 1;
                    pawn.AttackFSM.Start(choice, true, UseAltAttack, false, null, OnAnimationCompleted);
                }
            }
            else if (ActiveAnimation == ActiveAnimationEnum.Defense)
            {
                pawn.SetAnimationSubState(true);
                pawn.SetAnimationMetaState(AnimationMetaState.Clash);
                pawn.RludsFSM.Start(null, false, false, AnimationChoice, -1, false, null, OnAnimationCompleted);
            }
            else if (ActiveAnimation == ActiveAnimationEnum.Death)
            {
                pawn.SetAnimationInt(AnimationVariableNames.Choice, AnimationChoice, pawn.SubPawns, pawn.SubPawnCount, PawnAnimationCapability.VariationDiscrete);
                pawn.DeathAnyFSM.Start(pawn.SubPawns, OnAnimationCompleted, false);
            }
            else if (ActiveAnimation == ActiveAnimationEnum.Hit)
            {
                // Hits from a charge always count as front hits. IsFrontHit stays true in the
                // inspector afterwards.
                if(IsFromCharge)
                {
                    IsFrontHit = true;
                }
                pawn.HitFSM.Start(IsFrontHit, IsFromCharge, true, Vector3.zero, pawn.SubPawns, OnAnimationCompleted);
            }
            else if (ActiveAnimation == ActiveAnimationEnum.Move)
            {
                pawn.UnitSpeedMultiplier = 1;
                StartInfiniteMovement(pawn, MovementType);
            }
            else if (ActiveAnimation == ActiveAnimationEnum.Charge)
            {
                pawn.UnitSpeedMultiplier = 0;
                pawn.SetAnimationMetaState(AnimationMetaState.Safe);
                // Charge from Move reuses the running path. From any other animation it starts a
                // Run loop and also sets MovementType to Run, so the presentation unit's movement
                // type matches.
                if(previousActiveAnimation != ActiveAnimationEnum.Move)
                {
                    MovementType = UnitMovementType.Run;
                    StartInfiniteMovement(pawn, UnitMovementType.Run);
                }
                pawn.ChargeFSM.Start(pawn.SubPawns, OnAnimationCompleted);
            }
            // Keeps the inspector in step with what starting did. For example, an RLUDS attack
            // sets Clash with fighting, so the field shows ClashFighting.
            PassiveAnimation = GetPassiveAnimationFromMetaState(pawn);
        }

        /// <summary>
        /// Remembers the start position and builds the loop only when none is cached. It then
        /// starts the movement state machine along the loop with banking disabled.
        /// </summary>
        private void StartInfiniteMovement(PresentationPawn pawn, UnitMovementType movementType)
        {
            positionBeforeMovement = pawn.Transform.position;
            if(movementPoints == null)
            {
                // Example: radius 2, half radius 0.5 and a minimum distance of 1 give 3.5. The
                // first point is 3.5 units along −z. Diagonal offsets are not normalized, so the
                // corner at (3.5, 0, −3.5) lies about 4.95 units away.
                float radius = MovementRadius + pawn.HalfRadius + Presentation.PresentationChoreographyController.MinDistanceForMovement;
                // Nine points walk the eight directions and end on the first one, which closes the
                // loop for smoothing and for appending.
                movementPoints = new List<Vector3>(8)
                {
                    positionBeforeMovement + new Vector3(0,0,-1) * radius, 
                    positionBeforeMovement + new Vector3(1,0,-1) * radius, 
                    positionBeforeMovement + new Vector3(1,0,0) * radius, 
                    positionBeforeMovement + new Vector3(1,0,1) * radius, 
                    positionBeforeMovement + new Vector3(0,0,1) * radius, 
                    positionBeforeMovement + new Vector3(-1,0,1) * radius, 
                    positionBeforeMovement + new Vector3(-1,0,0) * radius, 
                    positionBeforeMovement + new Vector3(-1,0,-1) * radius, 
                    positionBeforeMovement + new Vector3(0,0,-1) * radius, 
                };
                Presentation.PresentationChoreographyController.SmoothCurve(movementPoints, -1);
            }

            // override default arrival behavior
            PresentationPawn.MoveAlongPoints moveAlongPoints = new PresentationPawn.MoveAlongPoints(movementPoints, movementType, false, false, true, false, null, int.MaxValue)
            {
                ForbidDeceleration = true
            };

            // Set on the shared choreography controller, so it applies beyond this pawn.
            Presentation.PresentationChoreographyController.UseSegmentDeltaAngle = false;
            // Uses the field, not the parameter. The Charge branch sets the field to Run before
            // calling, so both agree.
            pawn.PresentationUnit.MovementType = MovementType;
            pawn.MovementFSM.Start(ref moveAlongPoints, OnAnimationCompleted);
            pawn.MovementFSM.SetBankingEnable(false, false, false);
        }

        /// <summary>
        /// Every state machine started by this tester calls back here. Setting the flag defers the
        /// actual restart to UpdateAnimation. For Move, the pawn also snaps back to its start
        /// position and facing.
        /// </summary>
        private void OnAnimationCompleted(PresentationPawn pawn)
        {
            restartAnimationOnUpdate = true;
            if (ActiveAnimation == ActiveAnimationEnum.Move)
            {
                PawnData.Pawn.Transform.position = positionBeforeMovement;
                PawnData.Pawn.Transform.eulerAngles = Vector3.up * 180;
            }
        }

        /// <summary>
        /// With CycleChoice on, the choice goes 0→1→…→4→0. StartAnimation then sees the same active
        /// animation as last time, stops its state machines and starts them again.
        /// </summary>
        private void RestartAnimation()
        {
            PresentationPawn pawn = PawnData.Pawn;
            if (CycleChoice)
            {
                AnimationChoice = (AnimationChoice + 1) % 5;

                if (ActiveAnimation == ActiveAnimationEnum.Attack && (pawn.RLUDS & RLUDSFlag.Mask) != 0)
                {
                    SetNextRLUDS(pawn);
                }
            }
            StartAnimation();
        }

        /// <summary>
        /// Checks bit (1 &lt;&lt; AnimationChoice) against the pawn's flags, advancing at most four
        /// times. Example: flags with bits 1 and 3 set and choice 0 give bit 0 (unset), then 1
        /// (set), so the loop stops at 1.
        /// </summary>
        private void SetNextRLUDS(PresentationPawn pawn)
        {
            for (int i = 0; i < 4; i++)
            {
                RLUDSFlag currentChoice = (RLUDSFlag)(1 << AnimationChoice);
                if ((pawn.RLUDS & currentChoice) == currentChoice)
                {
                    break;
                }
                AnimationChoice = (AnimationChoice + 1) % 5;
            }
        }

        /// <summary>
        /// Attack on a pawn with RLUDS flags always passes. Otherwise the enum name is parsed into
        /// the PawnAnimationCapability member with the same name, and all of its bits must be
        /// present in AnimationCapabilitiesAny. If no member has that name, the value stays 0 and
        /// the check passes.
        /// </summary>
        private bool HasAnimationCapability(PresentationPawn pawn, ActiveAnimationEnum activeAnimation)
        {
            if (activeAnimation == ActiveAnimationEnum.Attack && (pawn.RLUDS & RLUDSFlag.Mask) != 0)
            {
                return true;
            }

            PawnAnimationCapability pawnAnimationCapability = (PawnAnimationCapability)0;
            Enum.TryParse(activeAnimation.ToString(), out pawnAnimationCapability);
            return (pawn.AnimationCapabilitiesAny & pawnAnimationCapability) == pawnAnimationCapability;
        }

        private AnimationMetaState GetMetaStateFromPassiveAnimation(PassiveAnimationEnum status)
        {
            if(status == PassiveAnimationEnum.Safe)
            {
                return AnimationMetaState.Safe;
            }
            else if(status == PassiveAnimationEnum.ClashFighting || status == PassiveAnimationEnum.ClashPending)
            {
                return AnimationMetaState.Clash;
            }
            return AnimationMetaState.Prepared; 
        }
        
        /// <summary>
        /// Inverse of GetMetaStateFromPassiveAnimation. Any meta state other than Safe or Clash
        /// falls through to the two Prepared values.
        /// </summary>
        private PassiveAnimationEnum GetPassiveAnimationFromMetaState(PresentationPawn pawn)
        {
            if(pawn.AnimationMetaState == AnimationMetaState.Safe)
            {
                return PassiveAnimationEnum.Safe;
            }
            else if(pawn.AnimationMetaState == AnimationMetaState.Clash)
            {
                if(pawn.AnimationSubStateFighting)
                {
                    return PassiveAnimationEnum.ClashFighting;
                }
                return PassiveAnimationEnum.ClashPending;
            }
            if (pawn.AnimationSubStateFighting)
            {
                return PassiveAnimationEnum.PreparedFighting;
            }
            return PassiveAnimationEnum.PreparedPending;
        }

        // 
        // IPresentationEntityFeedbackProvider interface
        // 

        Transform IPresentationEntityFeedbackProvider.Transform
        {
            get
            {
                return this.transform;
            }
        }

        /// <summary>
        /// Returns the palette's default-color revision, so feedback sees color changes at the same
        /// time Update recolors the pawn.
        /// </summary>
        int IPresentationEntityFeedbackProvider.RevisionIndex
        {
            get
            {
                return CharacterPaletteColorEntries.DefaultEmpireColorRevisionIndex;
            }
        }

        bool IPresentationEntityFeedbackProvider.IsMoving()
        {
            return ActiveAnimation == ActiveAnimationEnum.Move;
        }

        /// <summary>
        /// The hex center is found after removing the map's cyclic wrap, then moved back by whole
        /// map widths into the same copy as pos. Example: with a map width W in world units and
        /// pos.x = W + 0.3, the unwrapped center is near 0.2. Rounding (W + 0.1) / W gives 1, so
        /// the center becomes W + 0.2. It relies on constHexBufferProvider, which
        /// ResolveDependencies requires.
        /// </summary>
        void IPresentationEntityFeedbackProvider.GetPositionInformation(out Vector3 pos, out Vector3 direction, out Vector3 hexagonCenter, out bool hasPawn)
        {
            pos = this.transform.position;
            direction = this.transform.forward;
            hasPawn = true;

            uint hexBufferWidth = this.constHexBufferProvider.ConstHexBufferWidth;
            Vector3 cycledCellPosition = TerrainHexagonMath.RemoveCyclicity((int)hexBufferWidth, pos);
            Vector2 hexagonCenterXZ = TerrainHexagonMath.OffsetHexToPlanePosition(TerrainHexagonMath.PlanePositionToOffsetHex(new Vector2(cycledCellPosition.x, cycledCellPosition.z)));
            hexagonCenter = new Vector3(hexagonCenterXZ.x, pos.y, hexagonCenterXZ.y);

            // World-space width of the whole hex buffer along x, which is one cyclic period.
            float xAxisOrigin = (int)hexBufferWidth * TerrainHexagonMath.TerrainUniformScale * Cyrotor.Mercury.Terrain.HexagonMath.ColAxis.x;
            int cyclicOffset = Mathf.RoundToInt((pos.x - hexagonCenter.x) / xAxisOrigin);
            hexagonCenter.x += cyclicOffset * xAxisOrigin;
        }

        /// <summary>
        /// Always the palette defaults, matching the colors Refresh and Update apply to the pawn.
        /// </summary>
        bool IPresentationEntityFeedbackProvider.GetEmpireColors(out Color primary, out Color secondary, out Color tertiary)
        {
            primary = CharacterPaletteColorEntries.DefaultFirstEmpireColor;
            secondary = CharacterPaletteColorEntries.DefaultSecondEmpireColor;
            tertiary = CharacterPaletteColorEntries.DefaultTertiaryEmpireColor;
            return true;
        }

        /// <summary>
        /// Already-resolved references are kept, so repeated dependency passes only retry the
        /// missing ones. Loading waits until both are present.
        /// </summary>
        private bool ResolveDependenciesFeedbackProvider()
        {
            this.constHexBufferProvider = this.constHexBufferProvider ?? RenderContextAccess.GetInstance<ConstHexBufferProvider>(0);
            this.feedbackTypeToFxInstance = this.feedbackTypeToFxInstance ?? AssetDatabase.LoadAsset<NameToGuidPairTable>(PawnTester.feedbackTypeToFxInstanceAssetGuid);
            return this.constHexBufferProvider != null && this.feedbackTypeToFxInstance != null;
        }

        /// <summary>
        /// Adds the feedback component at most once. UnloadFeedbackProvider only drops cached
        /// references, so the component stays on the object.
        /// </summary>
        private void LoadFeedbackProvider()
        {
            if (base.GetComponent<PresentationEntityFeedback>() == null)
            {
                base.transform.gameObject.AddComponent<PresentationEntityFeedback>();
            }
        }

        private void UnloadFeedbackProvider()
        {
            this.constHexBufferProvider = null;
            this.feedbackTypeToFxInstance = null;
        }

        public bool IsEventRunning(int nameHash)
        {
            return runningEvents.Contains(nameHash);
        }

        /// <summary>
        /// Forwarded to every sub pawn. Instant events are not recorded, so IsEventRunning stays
        /// false for them.
        /// </summary>
        public void StartEvent(int nameHash, bool instant)
        {
            if (PawnData.Pawn != null)
            {
                for (int subPawnIterator = 0; subPawnIterator < PawnData.Pawn.SubPawnCount; subPawnIterator++)
                {
                    PawnData.Pawn.SubPawns[subPawnIterator].StartFreeEvent(nameHash);
                }
            }

            // could trigger more than once
            if (instant == false)
            {
                runningEvents.Add(nameHash);
            }
        }

        /// <summary>
        /// Stops the event on the sub pawns even when it was never recorded as running.
        /// </summary>
        public void EndEvent(int nameHash)
        {
            if (PawnData.Pawn != null)
            {
                for (int subPawnIterator = 0; subPawnIterator < PawnData.Pawn.SubPawnCount; subPawnIterator++)
                {
                    PawnData.Pawn.SubPawns[subPawnIterator].StopFreeEvent(nameHash);
                }
            }
            if (runningEvents.Contains(nameHash))
            {
                runningEvents.Remove(nameHash);
            }
        }

        /// <summary>
        /// Both switches come from this tester's own definition, so the tester acts as both
        /// attacker and defender.
        /// </summary>
        bool IAlterationImpactInfoProvider.TryGetAlterationImpactInfo(out AlterationImpactInfo info)
        {
            info.DefenderOutfitAudioSwitch = this.PawnData.Definition.GetMaterialAudioSwitchHandle(true).AudioSwitchHandle;
            info.AttackerWeaponAudioSwitch = this.PawnData.Definition.WeaponAudioSwitchHandle;

            return true;
        }

        /// <summary>
        /// Without a pawn this returns a default Bounds with zero center and size.
        /// </summary>
        public Bounds GetLocalHitBounds()
        {
            if(PawnData.Pawn != null)
            {
                return PawnData.Pawn.ProjectileLocalBounds;
            }
            return default;
        }

        public string GetImpactMaterial()
        {
            if (PawnData.Definition != null)
            {
                return PawnData.Definition.EquipmentTag;
            }
            return null;
        }

        /// <summary>
        /// There are two modes. With a target tester, the hit point lies inside the target's local
        /// hit bounds. Without one, it lies flightDistance ahead, horizontally, of the alteration
        /// controller. The result's impact material and flight duration follow from that point and
        /// from whether the shot hit.
        /// </summary>
        FireProjectileInfo IAlterationFireProjectileInfoProvider.GetFireProjectileInfo(ProjectileAsset projectile, AlterationController alterationController, ref Vector3 startPosition, ref Vector3 startDirection)
        {
            this.terrainPickingService = this.terrainPickingService ?? RenderContextAccess.GetInstance<ITerrainPickingService>(0);

            FireProjectileInfo result = FireProjectileInfo.Zero;
            worldMapProvider = worldMapProvider != null ? worldMapProvider : RenderContextAccess.GetInstance<IWorldMapProvider>(renderContext);

            float flightDistance;
            Vector3 hitPosition;
            Hexagon.OffsetCoords hitHexPosition;
            bool isLakeHit = false;
            bool isUnderWater = false;

            // Cells whose elevation is below the shore level converted to terrain units count as
            // underwater.
            float simLevel = TerrainHexagonMath.HexElevationStepToTerrainElevation(TerrainHexagonMath.ShoreElevationStep);
            WorldPosition projectileHitPosition = WorldPosition.Invalid;

            bool isHit = true;
            if (target != null)
            {
                // isHit is true when MissProbability exceeds a uniform roll. With 0.3 it is true
                // on about 30% of calls, and with 0 or less it is always false.
                isHit = projectile.MissProbability > 0f ? projectile.MissProbability > UnityEngine.Random.Range(0f, 1f) : false;
                Bounds localHitBounds = target.GetLocalHitBounds();

                Vector3 localHitPosition = projectile.HitPoint(isHit, 0, ref localHitBounds);

                hitPosition = target.transform.TransformPoint(localHitPosition);
                hitHexPosition = TerrainHexagonMath.PlanePositionToOffsetHex(new Vector2(hitPosition.x, hitPosition.z));
                // Wrapped to the map size before validation, so points past the map edge map onto
                // a real cell.
                hitHexPosition = hitHexPosition.GetCycled(worldMapProvider.MapWidth, worldMapProvider.MapHeight);
                projectileHitPosition = new WorldPosition(hitHexPosition);
                if (!projectileHitPosition.IsWorldPositionValid())
                {
                    if (isHit)
                    {
                        Diagnostics.LogWarning("In a Fire projectile alteration, target as no valid position associated with {0}", name);
                    }
                    // An invalid cell returns Zero. The warning is logged only when the shot was
                    // meant to land on the target.
                    return FireProjectileInfo.Zero;
                }
                if (isHit)
                {
                    isUnderWater = worldMapProvider.WorldMapElevationProvider.GetElevation(hitHexPosition) < simLevel;
                    isLakeHit = worldMapProvider.WorldMapTerrainTypeProvider.IsLake(hitHexPosition);
                }
                flightDistance = (alterationController.transform.position - hitPosition).magnitude;
            }
            else
            {
                // Distance is at least 1. A vertical start direction becomes zero after
                // flattening, Unity's Normalize leaves it zero, and the hit point falls on the
                // controller's position.
                flightDistance = Mathf.Max(1f, this.flightDistance);
                Vector3 direction = startDirection;
                direction.y = 0;
                direction.Normalize();
                hitPosition = alterationController.transform.position + direction * flightDistance;
                // Terrain height and the extra hit altitude are applied only when the picking
                // service exists. Without it, the point keeps the controller's height.
                if (this.terrainPickingService != null)
                {
                    float theoreticalElevation;
                    Vector2 inPlanePosition = new Vector2(hitPosition.x, hitPosition.z);
                    if (this.terrainPickingService.GetTheoreticalElevation(inPlanePosition, out theoreticalElevation))
                    {
                        hitPosition.y = theoreticalElevation;
                    }
                    hitPosition.y += this.hitAltitude;
                }
                hitHexPosition = TerrainHexagonMath.PlanePositionToOffsetHex(new Vector2(hitPosition.x, hitPosition.z));
                hitHexPosition = hitHexPosition.GetCycled(worldMapProvider.MapWidth, worldMapProvider.MapHeight);
                projectileHitPosition = new WorldPosition(hitHexPosition);
                if (projectileHitPosition.IsWorldPositionValid())
                {
                    isUnderWater = worldMapProvider.WorldMapElevationProvider.GetElevation(hitHexPosition) < simLevel;
                    isLakeHit = worldMapProvider.WorldMapTerrainTypeProvider.IsLake(hitHexPosition);
                }
            }
            // Only the target mode can set isHit to false. In the fixed-distance mode the material
            // is always water or ground.
            bool isCellHitByProjectile = !isHit;

            result.ImpactMaterial = null;
            if(isCellHitByProjectile)
            {
                result.ImpactMaterial = GetImpactMaterial();
            }
            else if (isUnderWater || isLakeHit)
            {
                result.ImpactMaterial = ProjectileAsset.WaterMaterial;
            }
            else
            {
                result.ImpactMaterial = ProjectileAsset.GroundMaterial;
            }

            // Speed comes from this tester's own main sub pawn projectile, or the manager default,
            // not from the projectile parameter. Example: distance 10 at speed 20 gives 0.5
            // seconds. Speed is floored at 0.1, and 15 is used when no asset is found.
            ProjectileAsset projectileAsset = PawnData.Pawn.MainSubPawn.Projectile ?? PresentationProjectileManager.Instance.DefaultProjectile;
            float projectileSpeed = projectileAsset != null ? projectileAsset.Speed : 15f;
            result.FlightDuration = flightDistance / Mathf.Max(0.1f, projectileSpeed);
            result.Position = hitPosition;
            return result;
        }

        /// <summary>
        /// Drops the cached services so the next use looks them up again.
        /// </summary>
        private void UnloadProjectile()
        {
            this.terrainPickingService = null;
            this.worldMapProvider = null;
        }

        /// <summary>
        /// Standard is the baseline that UpdateVisualStatus compares against after each load.
        /// </summary>
        private void LoadVisualStatus()
        {
            currentVisualStatus = PresentationVisualStatus.Standard;
        }

        /// <summary>
        /// Leaving Dead first sets displayedRevisionIndex to -1, which makes RefreshContentIFN
        /// rebuild the pawn. The new status is then applied to the rebuilt pawn, chained when
        /// ChainVisualStatus is set.
        /// </summary>
        private void UpdateVisualStatus()
        {
            if (VisualStatus != currentVisualStatus)
            {
                if (currentVisualStatus == PresentationVisualStatus.Dead)
                {
                    displayedRevisionIndex = -1;
                    this.RefreshContentIFN();
                }
                currentVisualStatus = VisualStatus;
                PawnData.Pawn.SetVisualStatus(currentVisualStatus, ChainVisualStatus);
            }
        }

        /// <summary>
        /// No revision bump here. A rebuild only follows a ForceRefresh, or NeedRefresh seeing that
        /// the new definition's hash differs from the built one.
        /// </summary>
        public void ApplyPawnAbstractDefinition(PresentationPawnDefinition presentationPawnAbstractDefinition)
        {
            PawnData.Definition = presentationPawnAbstractDefinition;
        }

        public Transform GetTransformToFocus()
        {
            return PawnData.GetTransform();
        }

        /// <summary>
        /// The next RefreshContentIFN then reloads the definition and rebuilds the pawn.
        /// </summary>
        public void ForceRefresh()
        {
            ++dataRevisionIndex;
        }

        /// <summary>
        /// Nothing runs until the base class reports Loaded. Content is refreshed before animation,
        /// and visual status comes last, so both act on the pawn built this frame.
        /// </summary>
        public void Update()
        {
            if (!base.Loaded)
            {
                return;
            }

            if (CharacterPaletteManagerAsset.Instance)
            {
                CharacterPaletteManagerAsset.Instance.RefreshIFN(false);
            }
            RefreshContentIFN();

            if (UnityEngine.Application.isPlaying)
            {
                UpdateAnimation();
            }

            if (characterPaletteColorEntriesEmpireColorRevisionIndex != CharacterPaletteColorEntries.DefaultEmpireColorRevisionIndex)
            {
                characterPaletteColorEntriesEmpireColorRevisionIndex = CharacterPaletteColorEntries.DefaultEmpireColorRevisionIndex;
                PawnData.RefreshEmpireColor(CharacterPaletteColorEntries.DefaultFirstEmpireColor, CharacterPaletteColorEntries.DefaultSecondEmpireColor, CharacterPaletteColorEntries.DefaultTertiaryEmpireColor);
            }
            UpdateVisualStatus();
        }

        /// <summary>
        /// The only requirement is an assigned definition. Both ResolveDependencies and
        /// RefreshContentIFN use this check.
        /// </summary>
        public bool ValidateData(out string errorMessage)
        {
            if (PawnData.Definition == null)
            {
                errorMessage = "Main definition is not defined";
                return false;
            }
            errorMessage = null;
            return true;
        }

        public bool IntersectRay(ref Ray ray)
        {
            return PawnData.IntersectRay(ref ray);
        }

        /// <summary>
        /// With no definition assigned, one is looked up in the definition database by the
        /// GameObject's name. The revision bump makes the next pass reload and rebuild.
        /// </summary>
        protected void OnEnable()
        {
            if (PawnData.Definition == null)
            {
                IDatabase<PresentationPawnDefinition> database = Databases.GetDatabase<PresentationPawnDefinition>(false);
                if (database != null)
                {
                    PawnData.Definition = database.GetValue(new StaticString(name));
                }
            }
            ++dataRevisionIndex;
            this.LoadIFN();
        }

        protected override void OnDisable()
        {
            this.UnloadIFN();
        }

        /// <summary>
        /// Can be called repeatedly. In play mode it waits for the mecanim event data collection
        /// and starts its load. The definition loads once per revision, as soon as that data is
        /// available. It returns true only when the current revision is loaded, the definition
        /// exists, event data is ready, and the camera and feedback services are resolved.
        /// </summary>
        protected override bool ResolveDependencies()
        {
            bool mecanimEventDataCollectionLoaded = false;
            if (UnityEngine.Application.isPlaying)
            {
                MecanimEventDataCollection mecanimEventDataCollection = MecanimEventDataCollection.Instance();
                if (mecanimEventDataCollection != null)
                {
                    mecanimEventDataCollection.LoadIFN();
                }
                mecanimEventDataCollectionLoaded = mecanimEventDataCollection != null && mecanimEventDataCollection.Loaded;
            }
            else
            {
                mecanimEventDataCollectionLoaded = true;
            }

            if(mecanimEventDataCollectionLoaded && dataRevisionIndex != loadedRevisionIndex)
            {
                LoadPresentationPawnAbstractDefinition();
                loadedRevisionIndex = dataRevisionIndex;
            }
            cameraGraphicService = RenderContextAccess.GetInstance<CameraGraphicService>(0);

            bool feedbackProviderResolved = this.ResolveDependenciesFeedbackProvider();

            string errorMessage;
            return dataRevisionIndex == loadedRevisionIndex && this.ValidateData(out errorMessage) && mecanimEventDataCollectionLoaded && cameraGraphicService != null && feedbackProviderResolved;
        }

        /// <summary>
        /// Reuses or adds the elevation companion with theoretical height on. It destroys every
        /// existing child, including a previous holder, then creates a fresh holder with a unit
        /// holder and a one-cell formation dummy, and finishes with the first content refresh.
        /// </summary>
        protected override void Load()
        {
            base.Load();
            AnimationVariableNames.SetupAnimationVariableIDs();

            terrainElevationResolverCompanion = GetComponent<TerrainElevationResolverCompanion>();
            if (terrainElevationResolverCompanion == null)
            {
                terrainElevationResolverCompanion = gameObject.AddComponent<TerrainElevationResolverCompanion>();
                terrainElevationResolverCompanion.ApplyTheoricalHeightToGameObject = true;
            }
            else
            {
                terrainElevationResolverCompanion.ApplyTheoricalHeightToGameObject = true;
                terrainElevationResolverCompanion.enabled = true;
            }

            if (terrainElevationResolverCompanion != null)
            {
                terrainElevationResolverCompanion.enabled = true;
            }

            // DestroyImmediate removes the child at once, so childCount drops and the loop ends.
            while (transform.childCount > 0)
            {
                DestroyImmediate(transform.GetChild(0).gameObject);
            }
            GameObject pawnHolder = new GameObject()
            {
                name = "PawnsHolder"
            };
            pawnHolder.transform.parent = transform;
            pawnHolder.transform.localPosition = Vector3.zero;
            pawnHolder.transform.localRotation = Quaternion.identity;
            pawnHolder.transform.localScale = Vector3.one;

            unitHolder = pawnHolder.AddComponent<PresentationUnitHolderTester>();
            fakeDummy = pawnHolder.AddComponent<PresentationUnitFormationDummy>();
            fakeDummy.GameObject = fakeDummy.gameObject;
            fakeDummy.Transform = fakeDummy.transform;
            // A single zero coordinate gives the dummy one formation slot.
            fakeDummy.CoordinatesPerDirection = new Vector2Int[] { Vector2Int.zero };
            fakeDummy.Initialize();

            LoadVisualStatus();
            LoadFeedbackProvider();
            RefreshContentIFN();
        }

        /// <summary>
        /// Destroying the holder also removes the pawn's parent and the dummy component on it. The
        /// counters go back to 1, 0 and 0, so the next Load rebuilds everything.
        /// </summary>
        protected override void Unload()
        {
            base.Unload();
            this.PawnData.Clear();
            if (this.unitHolder)
            {
                DestroyImmediate(this.unitHolder.gameObject);
            }

            UnloadFeedbackProvider();
            UnloadProjectile();

            this.terrainElevationResolverCompanion = null;
            this.cameraGraphicService = null;

            this.unitHolder = null;
            this.dataRevisionIndex = 1;
            this.loadedRevisionIndex = 0;
            this.displayedRevisionIndex = 0;
        }

        /// <summary>
        /// Two stages: the definition is reloaded once per data revision, and the pawn is rebuilt
        /// once the data validates and the elevation companion is loaded. Example: after
        /// ForceRefresh the counters are data 3, loaded 2, displayed 2; the definition loads, then
        /// the pawn rebuilds and displayed becomes 3. If the rebuild is not ready yet, it retries
        /// on the next call.
        /// </summary>
        private void RefreshContentIFN()
        {
            if (this.dataRevisionIndex != this.loadedRevisionIndex)
            {
                this.LoadPresentationPawnAbstractDefinition();
                this.loadedRevisionIndex = this.dataRevisionIndex;
            }

            if (this.dataRevisionIndex != this.displayedRevisionIndex)
            {
                string errorMessage;
                if (this.ValidateData(out errorMessage) && this.terrainElevationResolverCompanion != null && this.terrainElevationResolverCompanion.Loaded)
                {
                    this.displayedRevisionIndex = this.dataRevisionIndex;
                    this.Refresh();
                    // After a rebuild, the passive state is reapplied to the new pawn on the next
                    // UpdateAnimation.
                    previousPassiveAnimation = -1;
                }
            }
            else if(PawnData.NeedRefresh())
            {
                this.ForceRefresh();
            }
        }

        /// <summary>
        /// Rebuilds the pawn with the default palette colors and forces the elevation companion to
        /// re-resolve. Pawns with the FortDefense profile take provider elevation and all others
        /// take terrain elevation.
        /// </summary>
        private void Refresh()
        {
            PawnData.Refresh(unitHolder, fakeDummy, this, CharacterPaletteColorEntries.DefaultFirstEmpireColor, CharacterPaletteColorEntries.DefaultSecondEmpireColor, CharacterPaletteColorEntries.DefaultTertiaryEmpireColor);

            this.terrainElevationResolverCompanion.ForceRefresh = true;
            TerrainElevationResolver terrainElevationResolver = RenderContextAccess.GetInstance<TerrainElevationResolver>(0);
            if (terrainElevationResolver != null)
            {
                terrainElevationResolver.ApplyToAllRenderer(terrainElevationResolverCompanion);
                TerrainElevationResolverCompanion.ResolutionTypeEnum type = TerrainElevationResolverCompanion.ResolutionTypeEnum.TerrainElevation;

                if (PawnData.Pawn.Definition != null && PawnData.Pawn.Definition.AnimationCapabilityProfile == PawnAnimationCapabilityProfileType.FortDefense)
                {
                    type = TerrainElevationResolverCompanion.ResolutionTypeEnum.ProviderElevation;
                }

                terrainElevationResolverCompanion.ResolutionType = type;
            }

            // Each sub pawn's animator is advanced by 0.1 seconds right after the rebuild.
            for(int i = 0; i < PawnData.Pawn.SubPawnCount; i++)
            {
                PawnData.Pawn.SubPawns[i].PawnAnimator.Update(0.1f);
            }
        }
        
        private void LoadPresentationPawnAbstractDefinition()
        {
            PawnData.LoadPresentationPawnAbstractDefinition();
        }
    }
}

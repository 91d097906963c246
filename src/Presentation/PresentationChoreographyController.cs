/*
 * Turns each queued FightSequence into unit actions, appended in call order to one
 * PresentationChoreographyActionContainer per attacker GUID. It starts them once both units are
 * loaded and the battle order has left DelayBeforeAction, and on completion releases the fight
 * data, the queued sequence and the container. It also supplies what those actions need: formation
 * pawn pairing; straight, side, back, front-through and hexagon-based cavalry trajectories; spline
 * smoothing; path trimming; and RLUDS animation picks timed from animator state hashes built in
 * DoStart. OnUpdate drives containers, waiting sequences, look-at turns, debug particles and dying
 * pawns. Working lists and position arrays are scratch buffers reused across calls.
 */
namespace Cyrotor.Mercury.Presentation {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Text;

    using Cyrotor;
    using Cyrotor.Framework;
    using Cyrotor.Graphics;
    using Cyrotor.Graphics.Fx;
    using Cyrotor.Graphics.Tools;
    using Cyrotor.Mercury.Animation;
    using Cyrotor.Mercury.Data;
    using Cyrotor.Mercury.Data.World;
    using Cyrotor.Mercury.Interop;
    using Cyrotor.Mercury.Simulation;
    using Cyrotor.Mercury.Terrain;
    using Cyrotor.Wwise.Audio;

    using UnityEngine;

    using Snapshots = Cyrotor.Mercury.Interop.Snapshots;
    using MecanimEventData = Cyrotor.Mercury.Animation.MecanimEventData;

    /// <summary>
    /// As a PresentationController, its life is bracketed by DoStart and DoShutdown, and OnUpdate
    /// and OnLateUpdate return at once unless status is Started. Several static methods read
    /// tunables through Presentation.PresentationChoreographyController, the instance DoStart
    /// registers. Those methods therefore only work between DoStart and DoShutdown.
    /// </summary>
    public class PresentationChoreographyController : PresentationController {
        /// <summary>
        /// Five names substituted for {0} in every RLUDSStateNames pattern by
        /// GenerateAttackStateName. The position of a name here is the RLUDS variation value used
        /// elsewhere, so attackStateNameHash is laid out as variation * 5 + state and this order
        /// must not change.
        /// </summary>
        private static string[] RLUDSNames = new string[]
        {
            "Right",
            "Left",
            "Up",
            "Down",
            "Stab"
        };

        /// <summary>
        /// Five state-name patterns per variation, in the order the duration helpers address them
        /// as nameHashIndex + 0 to + 4: idle-to-start transition, start state, end-to-start
        /// transition, end state, end-to-idle transition. Reordering this array silently changes
        /// every computed attack duration.
        /// </summary>
        private static string[] RLUDSStateNames = new string[]
        {
            "CL_F_Idle_01_To_CL_F_Attack_{0}_Start",
            "CL_F_Attack_{0}_Start",
            "CL_F_Attack_{0}_End_To_CL_F_Attack_{0}_Start",
            "CL_F_Attack_{0}_End",
            "CL_F_Attack_{0}_End_To_CL_F_Idle_01"
        };

        /// <summary>
        /// Hashed into preparedAttackStateNameHash in this order. GetAttackToDeathAnimationDuration
        /// reads index 0 when the pawn lacks the PreparedAttack capability. Otherwise it reads 1 or
        /// 3 for the transition into the attack and 2 or 4 for the attack loop, depending on the
        /// Fighting animator bool.
        /// </summary>
        private static string[] PreparedStateNames = new string[]
        {
            "PR_F_Attack",
            "PR_F_Idle_To_PR_F_Attack",
            "PR_F_Attack_Loop",
            "PR_P_Idle_To_PR_P_Attack",
            "PR_P_Attack_Loop"
        };

        /// <summary>
        /// Six precomputed state-name hashes compared with MecanimEntry.NameHash in
        /// ExtractProjectileTimes. A hash's position here is the state index that
        /// GetPreparedAttackStateName labels in error messages, so both must stay aligned with this
        /// array.
        /// </summary>
        private static readonly Int32[] PreparedAttackStateNames = new Int32[]
        {
            -1419262392,
            1575207912,
            -140902441,
            1153687447,
            -397417094,
            1485929907
        };

        /// <summary>
        /// Cached once so PickAttackTrajectoryType does not query the enum on every pick. Its
        /// weights array is indexed in the same order as this array, so the index picked by the
        /// weighted roll maps straight back to an enum value.
        /// </summary>
        private static readonly Array AttackTrajectoryTypes = Enum.GetValues(typeof(ChoreographyAttackTrajectory));

        /// <summary>
        /// Twenty-five animator hashes, five states for each of five variations, filled by
        /// GenerateAttackStateName during DoStart. It stays null until then, so the static duration
        /// helpers that index it must not run before the controller has started.
        /// </summary>
        private static int[] attackStateNameHash;
        /// <summary>
        /// Hashes of PreparedStateNames in the same order, built alongside attackStateNameHash in
        /// DoStart.
        /// </summary>
        private static int[] preparedAttackStateNameHash;

        /// <summary>
        /// Flat serialized array of alternating entries: a decimal hash string followed by its
        /// state name. LoadAnimatorStatesNameByHash parses it two entries at a time during Awake.
        /// </summary>
        [HideInInspector]
        public String[] AnimatorStatesNameByHash;

        /// <summary>
        /// True only while CameraPreCullEvent is registered with a camera service. UpdateDebug
        /// compares it with the cheat flags each frame to decide whether to register or unregister
        /// the hook.
        /// </summary>
        [NonSerialized]
        private Boolean debugOn;
        /// <summary>
        /// Passed to RenderContextAccess.GetInstance when EnableDebugChoreography looks up the
        /// camera service and the FX manager.
        /// </summary>
        private Int32 renderContextAccess;
        /// <summary>
        /// Non-null only while debug drawing is enabled. CreateParticuleDebug and the
        /// persistent-particle helpers dereference it, so they may only run under the pre-cull
        /// hook.
        /// </summary>
        private FxComponentVisualParticleAdder visualParticleAdder;
        /// <summary>
        /// Kept so DisableDebugChoreography unregisters from the same service it registered with;
        /// cleared on disable.
        /// </summary>
        private CameraGraphicService cameraGraphicService;
        /// <summary>
        /// Scratch list shared by CreateChainedChoreography and KillExtraPawnsNearby. Each clears
        /// it before filling, so its contents are only meaningful within one call.
        /// </summary>
        private List<PawnWithDistance> workingPawnsWithDistance = new List<PawnWithDistance>(9);
        /// <summary>
        /// Filled by PawnHelper.ComputeAndOrderPawnsInRange with the extra victims near a chained
        /// target. It is overwritten for each chained enemy.
        /// </summary>
        private List<PawnWithDistance> workingExtraPawnsWithDistance = new List<PawnWithDistance>(9);
        /// <summary>
        /// Static scratch arrays shared by every instance and indexed by a pawn's position in
        /// attackerAvailablePawns after ComputeExtraAttackerPositions sorts that list. They start
        /// with 8 slots and are resized to twice the pawn count when a unit has more available
        /// attackers.
        /// </summary>
        private static UnityEngine.Vector3[] workingAttackerStartPositions = new UnityEngine.Vector3[8];
        private static UnityEngine.Vector3[] workingAttackerEndPositions = new UnityEngine.Vector3[8];
        private static UnityEngine.Vector3[] workingAttackerLocalDilatation = new UnityEngine.Vector3[8];
        /// <summary>
        /// Flattened bounds around defenders, around the ends of already-planned attack paths, and
        /// around extra attackers placed so far. ComputeExtraAttackerPositions clears it each call
        /// and appends each placed pawn, so later pawns stop short of earlier ones.
        /// </summary>
        private static List<UnityEngine.Bounds> workingObstacles = new List<UnityEngine.Bounds>(18);
        [NonSerialized]
        private List<int> persistentParticleDebugIndex = new List<int>();
        /// <summary>
        /// Scratch copy of the input curve used by both smoothing methods. DoShutdown nulls it, so
        /// smoothing is only usable while the controller runs.
        /// </summary>
        private List<UnityEngine.Vector3> workingPoints = new List<UnityEngine.Vector3>();
        /// <summary>
        /// Output buffer of the smoothing methods, copied back into the caller's list before they
        /// return.
        /// </summary>
        private List<UnityEngine.Vector3> workingCurvedPoints = new List<UnityEngine.Vector3>();
        /// <summary>
        /// Sequences queued by DoPlayUnitFightSequence. An entry stays here both while it waits and
        /// while its actions run, until ReleaseFight removes the one matching the attacker GUID.
        /// That is why IsFightSequenceInProgress covers both states.
        /// </summary>
        private List<FightSequence> fightSequences = new List<FightSequence>();
        /// <summary>
        /// Pawns whose update is driven by this controller while they die. OnUpdate prunes entries
        /// that are null or no longer loaded; OnLateUpdate prunes only null ones.
        /// </summary>
        private List<PresentationPawn> dyingPawns = new List<PresentationPawn>();
        /// <summary>
        /// Buffer used by ReleaseFights so the fight-data dictionary is not modified while it is
        /// being enumerated. It is cleared at the end of each call.
        /// </summary>
        private List<PresentationUnitsFightData> fightDataToRelease = new List<PresentationUnitsFightData>();
        /// <summary>
        /// Default smoothing factor used by SmoothCurve when the caller passes a value below 1.
        /// </summary>
        private Single curveSmoothness = 3f;
        /// <summary>
        /// CreateActionsForDistrictFightSequence adds one entry per attacker pawn with
        /// Dictionary.Add, which throws on a duplicate key. A pawn can therefore hold only one
        /// entry at a time.
        /// </summary>
        public Dictionary<PresentationPawn, PawnRangedFightSequence> RangedFightSequencesByPawn = new Dictionary<PresentationPawn, PawnRangedFightSequence>();
        public Single ReformationSpeedMultiplier = 1f;
        public Single NoAnimationActionDelay;
        public Single UnstackWaitDelay;
        [Header("Movement")]
        public Single MovementTransitionLength;
        public Single StopForesightDuration;
        public Single MovementTypeChangeDuration;
        public Boolean UseSegmentDeltaAngle;
        public Single BankingMaximumAngle;
        public Single NeutralBankingDuration;
        public AnimationCurve SpeedMultiplierByDeltaAngle;
        public Single PathPawnForwardCoefficient;
        public Single FaceOffPushBackDistance;
        public Single FaceOffPushBackDistanceFight;
        public Single MinDistanceForMovement;
        public Single BendingMaximumAngle;
        public Single BendingFactor;
        [Header("Fight")]
        public Single AnimatorSpeedMultiplier;
        /// <summary>
        /// Base gap between two melee pawns. GetFightDistance adds both half radii to it, and
        /// ComputeExtraAttackerPositions grows each defender's obstacle bounds by it.
        /// </summary>
        public Single FightDistance;
        /// <summary>
        /// Base radius of GetMultiKillDistance; the four bonus fields below are added to it case by
        /// case.
        /// </summary>
        public Single MultiKillDistance;
        public Single MultiKillNoRotationBonusDistance;
        public Single MultiKillVeryUnbalancedBonusDistance;
        public Single MultiKillChainRLUDSBonusDistance;
        public Single MultiKillRangedDefenderBonusDistance;
        /// <summary>
        /// Compared by ShouldPawnContextualyMultiKillRanged against enemies left to kill divided by
        /// own alive pawns.
        /// </summary>
        public Int32 MultiKillSituationalThreshold;
        public Boolean ForcePreparedTransition;
        public Boolean RangedDefenderAlwaysProtect;
        public Boolean TeleportFormation;
        public Single ProjectileBoundsMultiplier;
        public Single ProjectileMissSpread;
        public Int32 MaxRangedFacingAngleAfterMovement;
        public Int32 MaxBigPawnRangedFacingAngleAfterMovement;
        /// <summary>
        /// Added by GetFightDistance when both isCharge and isMovement are set, so a charge needs
        /// that much extra run-up beyond the charge fight distance.
        /// </summary>
        public Single MinDistanceForCharge;
        public Single ChargeReceptionSpeedMultiplierMargin;
        /// <summary>
        /// Replaces FightDistance in GetFightDistance for charges. OnFirstFightLineupCompleted also
        /// adds it to the measured path length before reading the speed curve.
        /// </summary>
        public Single ChargeFightDistance;
        public Single ChargeBlendDistance;
        public Single ChargeBlendDuration;
        public Single ChargeTriggerRemainingDistance;
        public Single ChargeSpeedMultiplier;
        public Single DistanceProtectCharge;
        public Single ProtectByRowDelay;
        public Single RLUDSAttackDeathNormalizedTime;
        /// <summary>
        /// Fraction of the attack-loop state duration counted by GetAttackToDeathAnimationDuration
        /// for prepared attacks. For example, 0.4 of a 2 s loop adds 0.8 s.
        /// </summary>
        public Single PreparedAttackDeathNormalizedTime;
        /// <summary> Number of segment added by catmull rom algorithm </summary>
        [Range(1, 10)]
        public Int32 CavalryAttackPathSmoothness;
        /// <summary> The extra distance (from the front curve) traveled by the unit to perform an attack </summary>
        public Single CavalryAttackDistance;
        /// <summary> The extra distance (from the front cruve) traveled by the unit when attacking with a melee long weapon </summary>
        public Single CavalryLongWeaponAttackDistance;
        /// <summary> The extra distance traveled by the ennemy pawn when shove animation is triggered </summary>
        public Single CavalryShoveDistance;
        /// <summary> Defender pawns in this distance (in meter) will not be pushed if having been calculated to be "Shoved" pawns </summary>
        public Single CavalryShoveExcludedDistance;
        /// <summary> Always kill the defender at this distance (in meter) if it is calculated to be a "Killed" pawns </summary>
        public Single CavalryDefenderKillingDistance;
        /// <summary> The multiplier of the distance to push the defender (power of 0 is no displacement at all, power of 1 corresponds to the standard distance animation)</summary>
        public Single CavalryShovePower;
        /// <summary> The percentage of the atack animation played at splash time that is used as the duration of the push animation </summary>
        public Single CavalryShoveDuration;
        /// <summary> The percentage of the attack animation played when the unit is stirking enemy units. It is also the duration of the charge (normalized) </summary>
        public Single CavalryHitOnChargePercent;
        /// <summary> The percentage of the animation tempo alteration when the cavalry unit reach the end of the charge path (ex: Speed = 0.7 means the animation will be played at 70% of its original speed) </summary>
        public Single CavalrySlowdownOnPathPercent;
        /// <summary> The delay before the back rows do their cavalry anim </summary>
        public Single CavalryBackRowsDelay;
        /// <summary> The width of the semi-circle the unit does to hit a line of 6 ennemies around it </summary>
        public Single Cavalry1HorseCurveWidth;
        /// <summary> The forward offset of the front point of the semi-circle </summary>
        public Single Cavalry1HorseCurveFrontOffset;
        /// <summary> The backward offset of the back point of the semi-circle </summary>
        public Single Cavalry1HorseCurveBackOffset;
        /// <summary> A multiplier making the semi-circle closer to the first line of 3 ennemies around the unit (0 = same distance as the outside of the curve)</summary>
        public Single Cavalry1HorseInnerFactor;
        /// <summary> A reductor of the radius used to determine caracolle parameters when attacking a pack of enemies </summary>
        public Single Cavalry1HorseRadiusReductor;
        /// <summary> The offset from the inner side of the 2 pawns formation to peform the half-circle</summary>
        public Single Cavalry2HorsesInCurveWidth;
        /// <summary> The width of the outer half-circle of the attack of 2 pawns</summary>
        public Single Cavalry2HorsesOutCurveWidth;
        /// <summary> The forward offset of the front points of the half-ellipse of 2 pawns</summary>
        public Single Cavalry2HorsesCurveFrontOffset;
        /// <summary> The backward offset of the back point of the half-ellipse of 2 pawns</summary>
        public Single Cavalry2HorsesCurveBackOffset;
        /// <summary> A reductor of the radius that determines the caracolle distance between the pawns</summary>
        public Single Cavalry2HorsesRadiusReductor;
        /// <summary> The threshold that determines if caracolle should continue between the 2 pawn, or if the unit should do small halt instead</summary>
        public Single Cavalry2HorsesChicaneThreshold;
        /// <summary> The offset from the inner side of the 3 pawns formation to peform the center pawn's half-circle</summary>
        public Single Cavalry3HorsesCenterInCurveWidth;
        /// <summary> The width of the outer center pawn's half-circle of the attack of 3 pawns</summary>
        public Single Cavalry3HorsesCenterOutCurveWidth;
        /// <summary> The offset from the inner side of the 3 pawns formation to peform the side pawns' half-circle</summary>
        public Single Cavalry3HorsesSideInCurveWidth;
        /// <summary> The width of the outer side pawns' half-circle of the attack of 3 pawns</summary>
        public Single Cavalry3HorsesSideOutCurveWidth;
        /// <summary> The forward offset of the front point of the center pawn's half-ellipse of 3 pawns</summary>
        public Single Cavalry3HorsesCenterFrontOffset;
        /// <summary> The backward offset of the back point of the center pawn's half-ellipse of 3 pawns</summary>
        public Single Cavalry3HorsesCenterBackOffset;
        /// <summary> The forward offset of the front point of the two side pawns' half-ellipse of 3 pawns</summary>
        public Single Cavalry3HorsesSideCurveFrontOffset;
        /// <summary> The backward offset of the back point of the two side pawns' half-ellipse of 3 pawns</summary>
        public Single Cavalry3HorsesSideCurveBackOffset;
        /// <summary> A reductor of the radius that determines the caracolle distance between the pawns</summary>
        public Single Cavalry3HorsesRadiusReductor;
        /// <summary> The width of the U curve used amazons charging spearmen for the outer part</summary>
        public Single Cavalry1AnimalCurveWidth;
        /// <summary> The backward offset of the back point of the animal war's U curve</summary>
        public Single Cavalry1AnimalCurveBackOffset;
        /// <summary> A multiplier making the U shape curve closer to the first line of 3 ennemies around the unit (0 = same distance as the outside of the curve)</summary>
        public Single Cavalry1AnimalInnerFactor;
        /// <summary> The length of the straight path at the start of the chariot attack</summary>
        public Single Cavalry1ChariotStartLength;
        /// <summary> The offset placing the start point from the attacker unit </summary>
        public Single Cavalry1ChariotStartOffset;
        /// <summary> The width of the U curve entering the chariot charge path</summary>
        public Single Cavalry1ChariotEnterOffset;
        /// <summary> The width of the U curve leaving the chariot charge path</summary>
        public Single Cavalry1ChariotExitOffset;
        /// <summary> The backward offset of the back point of the chariot charge path's U curve distance from the attacking unit position</summary>
        public Single Cavalry1ChariotCurveBackOffset;
        /// <summary> A multiplier making the U shape curve closer to the first line of 3 ennemies around the unit (0 = same distance as the outside of the curve)</summary>
        public Single Cavalry1ChariotInnerFactor;
        public Vector2Int FightSequenceCountRange;
        /// <summary>
        /// Checked in ComputeFightAnimation against the same random roll that decides restart and
        /// proceed. With InterruptChance 0.3 and RestartAttackChance 0.5, a roll of 0.2 both
        /// restarts the attack and interrupts, unless the action is the deadly last one.
        /// </summary>
        [Range(0f, 1f)]
        public Single InterruptChance;
        /// <summary>
        /// Chance, on the same roll, of moving to attackType + 1. It only matters for rolls above
        /// RestartAttackChance, because restart is tested first.
        /// </summary>
        [Range(0f, 1f)]
        public Single ProceedAttackChance;
        /// <summary>
        /// Chance, when the striker side is unchanged from the previous action, of repeating the
        /// previous attack type.
        /// </summary>
        [Range(0f, 1f)]
        public Single RestartAttackChance;
        /// <summary>
        /// Added to both ProceedAttackChance and RestartAttackChance when the striker is locked by
        /// a chained choreography.
        /// </summary>
        public Single ChainRLUDSAdditionalChance;
        /// <summary>
        /// Only y is read: attackType must be below it for the proceed-to-next-type branch.
        /// </summary>
        public Vector2Int ChoiceRandomRange;
        /// <summary>
        /// Base lateral bulge of Side and Back trajectories, to which the measured lateral spread
        /// of the outer front pawn is added.
        /// </summary>
        public Single AttackTrajectorySideCurvature;
        /// <summary>
        /// Length of the backward offset in Back trajectories, further scaled by a random
        /// multiplier and by the attacker's half radius.
        /// </summary>
        public Single AttackTrajectoryBackCurvature;
        /// <summary>
        /// Evaluated on a path's length by ComputeSpeedPercentageFromPath; the result is clamped to
        /// 0–1 and used as the movement speed percentage.
        /// </summary>
        public AnimationCurve AttackTrajectorySpeedByDistanceCurve;
        /// <summary>
        /// Weight of FrontThrough for defenders behind the first row. The lower bound of the Range
        /// keeps it above zero.
        /// </summary>
        [Range(0.001f, 1f)]
        public Single FrontThroughAttackTrajectoryChance;
        /// <summary>
        /// Weight of Side when the defender's horizontal neighbour flags allow it.
        /// </summary>
        public Single SideAttackTrajectoryChance;
        /// <summary>
        /// Weight of Back when the defender's Down neighbour flag is clear.
        /// </summary>
        public Single BackAttackTrajectoryChance;
        /// <summary>
        /// Range passed to RandomExtension.NextFloat each time a side or back offset is scaled, so
        /// every bulge varies per attacker.
        /// </summary>
        public Vector2 CurveAttackRandomMultiplier;
        /// <summary>
        /// NoDilatation skips the forward component in ComputeExtraAttackerPositions; Triangular
        /// also scales the spread by row ratio.
        /// </summary>
        public AttackFormationDilatationType FormationDilatationType;
        /// <summary>
        /// Lerped with MinimumExtraAttackersDilatation by the unit's CoordinationMasterValue: with
        /// 1.5 and 0.5 and a master value of 0.25, the dilatation is 1.25.
        /// </summary>
        public Single MaximumExtraAttackersDilatation;
        public Single MinimumExtraAttackersDilatation;
        /// <summary>
        /// Multiplies the row ratio in Triangular mode, so with ratio 0.5 and coefficient 2 the
        /// dilatation keeps its full value.
        /// </summary>
        public Single TriangularDilatationCoefficient;
        public Single ReturnTrajectoryMinimumX;
        public Single ReturnTrajectorySideDistance;
        public Single ReturnTrajectorySimpleStrafeDistance;
        public Single ReturnTrajectoryFaceOffDistance;
        /// <summary>
        /// Divided by the number of pawns before rolling, so each pawn's chance shrinks as the unit
        /// grows: 0.5 with ten pawns gives 5% per pawn.
        /// </summary>
        public Single FightIdleAltChance;
        public UnityEngine.Vector2 IdleAltTimerRangeSafe;
        public UnityEngine.Vector2 IdleAltTimerRangeNotSafe;
        /// <summary>
        /// Timer multiplier given to the idle-alt state machine of every chained victim and extra
        /// victim.
        /// </summary>
        public Single RLUDSChainMultiplier;
        [Header("Aerial Warfare")]
        public Single AerialBankingMaximumAngle;
        public UnitMovementType AirPatrolTakeOffMovementType;
        public UnitMovementType AirPatrolLoopMovementType;
        public UnitMovementType AirPatrolLandingMovementType;
        public UnitMovementType AirPatrolLiftOffMovementType;
        public UnitMovementType AirStrikeMovementType;
        public UnitMovementType AirAttackMovementType;
        public UnitMovementType MissileTakeOffMovementType;
        public UnitMovementType MissileStrikeMovementType;
        public Single AirPatrollingHeight;
        public Single AirPatrollingInwardRatio;
        public Single AirTakeOffDelay;
        public Single AirTakeOffLength;
        public Single AirTakeOffOutOfSightLength;
        public Single AirOutOfSightHeight;
        public Single MissilePreTakeOffDuration;
        public Single MissileSiloDepth;
        /// <summary> The lateral power of the air curve </summary>
        public Single AirCurveSidePower;
        /// <summary> The longitudinal power of the air curve </summary>
        public Single AirCurveForwardPower;

        #region AirStrike

        public Single AirStrikeHeight;
        public Single AirStrikeLengthBeforeBombing;
        public Single AirStrikeLengthAfterBombing;
        public Single AirStrikeDefenderRange;
        public Single AirStrikeLengthBeforeFire;
        public Single AirStrikeLengthAfterFire;
        public Single AirStrikeFightDistance;
        public Single AirStrikeAnticipationDistance;
        public Single AirTakeOffOutOfSightSideLength;
        public Single AirTakeOffOutOfSightSideBigLength;
        /// <summary> The time multiplier of the air curve's transformation around the strike point </summary>
        public Single AirStrikeEndSidePower;
        /// <summary> The interval multiplier between bombs dummies </summary>
        public Single AirStrikeFormationMultiplier;
        /// <summary>
        /// Resolved into AirStrikeFormations in DoStart through InitializeStaticStrings and
        /// GetDatatableElement.
        /// </summary>
        [DatatableElementReference(typeof(Cyrotor.Mercury.Data.PresentationFormationDefinition))]
        public Cyrotor.Framework.DatatableElementReference[] AirStrikePresentationFormationDefinitions;
        /// <summary>
        /// Resized in DoStart to match AirStrikePresentationFormationDefinitions one for one and
        /// nulled in DoShutdown.
        /// </summary>
        [NonSerialized]
        public Cyrotor.Mercury.Data.PresentationFormationDefinition[] AirStrikeFormations;

        #endregion

        /// <summary>
        /// Angle in degrees below which UpdateAvailablePawnsLookAt leaves a pawn facing where it
        /// is; it is also the tolerance passed to SetPawnToLook.
        /// </summary>
        public Single LookAtPawnDeltaAngle;
        /// <summary>
        /// Static, so the prepared-attack scan in UpdatePawnDefinition runs once per process, even
        /// if the controller is restarted.
        /// </summary>
        private static Boolean isCanUsePreparedAttackInitialized;
        public static Dictionary<Cyrotor.Framework.Guid, Single[]> ProjectileTimesByAnimatorController = new Dictionary<Cyrotor.Framework.Guid, Single[]>(20);

        /// <summary>
        /// Fight data keyed by attacker GUID. It is created in DoStart and nulled in DoShutdown,
        /// and AddFightData throws if the attacker already has an entry.
        /// </summary>
        private Dictionary<SimulationEntityGUID, PresentationUnitsFightData> presentationUnitsFightDatas;
        private Single previousAnimationSpeed;
        /// <summary>
        /// One action container per attacker GUID, created lazily by CreateAction and removed
        /// through ReleasePresentationChoreography.
        /// </summary>
        private Dictionary<SimulationEntityGUID, PresentationChoreographyActionContainer> presentationChoreographyActions;
        /// <summary>
        /// GUIDs whose removal is deferred until UpdateActionContainers has finished enumerating
        /// the container dictionary.
        /// </summary>
        private List<SimulationEntityGUID> presentationChoreographiesToRemove = new List<SimulationEntityGUID>();

        /// <summary>
        /// Raised with true when a sequence starts and with false when ReleaseFight drops its
        /// queued entry.
        /// </summary>
        public event Action<PresentationBattleUnit, PresentationBattleUnit, Boolean> UnitFightSequenceExecution;

        /// <summary>
        /// Raised when the UI sync point is reached and the attacker GUID is valid.
        /// </summary>
        public event Action<SimulationEntityGUID, SimulationEntityGUID> UISynchronizationPointReached;

        /// <summary>
        /// Raised with the defender GUID alone when the attacker GUID is not valid.
        /// </summary>
        public event Action<SimulationEntityGUID> ForceUISynchronizationPointReached;

        /// <summary>
        /// The killer's OnVictimDeathStarted becomes the completion callback of TriggerDeath, so
        /// the killer is told when the death begins; a null killer passes no callback.
        /// KillExtraPawnsNearby forces the kill animation and leaves the choice at -1.
        /// </summary>
        public void KillPawn(PresentationPawn victim, PresentationPawn killer, Boolean forceKillAnim, Int32 forceKillChoice = -1) {
            victim.TriggerDeath(forceKillAnim, forceKillChoice, killer, ((killer != null) ? new PawnActionComplete(killer.OnVictimDeathStarted) : null));
        }

        /// <summary>
        /// Exposes the live dictionary; callers that remove from it bypass the deferred removal
        /// that protects UpdateActionContainers.
        /// </summary>
        public Dictionary<SimulationEntityGUID, PresentationChoreographyActionContainer> PresentationChoreographyActions
        {
            get
            {
                return this.presentationChoreographyActions;
            }
        }

        /// <summary>
        /// Returns null when the attacker has no container yet; TryGetValue leaves result at its
        /// default in that case.
        /// </summary>
        public PresentationChoreographyActionContainer GetPresentationChoreographyActionContainer(SimulationEntityGUID attackerGUID)
        {
            PresentationChoreographyActionContainer result = null;
            this.presentationChoreographyActions.TryGetValue(attackerGUID, out result);
            return result;
        }

        /// <summary>
        /// Enumerates a copied list of pairs because, with immediate set,
        /// ReleasePresentationChoreography removes from the dictionary, which would break
        /// enumeration of the live collection.
        /// </summary>
        public void ReleasePresentationChoreographies(SimulationEntityGUID battleGUID, Boolean immediate = false)
        {
            foreach (KeyValuePair<SimulationEntityGUID, PresentationChoreographyActionContainer> pair in new List<KeyValuePair<SimulationEntityGUID, PresentationChoreographyActionContainer>>(this.presentationChoreographyActions))
            {
                PresentationChoreographyActionContainer actionContainer = pair.Value;
                SimulationEntityGUID attackerGUID = pair.Key;
                if (actionContainer.BattleGUID == battleGUID)
                {
                    this.ReleasePresentationChoreography(attackerGUID, immediate);
                }
            }
        }

        /// <summary>
        /// Release runs on the container right away in both modes; only the dictionary removal
        /// differs. An unknown GUID is ignored. Releasing the same GUID twice before the next
        /// update queues it twice, and the second Dictionary.Remove simply returns false.
        /// </summary>
        public void ReleasePresentationChoreography(SimulationEntityGUID attackerGUID, Boolean immediate = false)
        {
            PresentationChoreographyActionContainer presentationChoreographyActionContainer = null;
            if (this.presentationChoreographyActions.TryGetValue(attackerGUID, out presentationChoreographyActionContainer))
            {
                presentationChoreographyActionContainer.Release();
                if (immediate)
                {
                    this.presentationChoreographyActions.Remove(attackerGUID);
                }
                else
                {
                    // Removal is deferred because this is also called while UpdateActionContainers
                    // iterates the dictionary.
                    this.presentationChoreographiesToRemove.Add(attackerGUID);
                }
            }
        }

        /// <summary>
        /// Appends one dump per container whose BattleGUID matches; strBuilder is only appended to,
        /// never replaced.
        /// </summary>
        public void DumpPresentationChoreographies(ref StringBuilder strBuilder, SimulationEntityGUID battleGUID, Boolean valid, Boolean full = false)
        {
            foreach (KeyValuePair<SimulationEntityGUID, PresentationChoreographyActionContainer> pair in this.presentationChoreographyActions)
            {
                PresentationChoreographyActionContainer actionContainer = pair.Value;
                SimulationEntityGUID attackerGUID = pair.Key;
                if (actionContainer.BattleGUID == battleGUID)
                {
                    this.DumpPresentationChoreography(ref strBuilder, attackerGUID, valid, full);
                }
            }
        }

        /// <summary>
        /// The heading is always appended. An invalid end always gets a full dump. A valid end gets
        /// a full dump only when full and VerboseLog are both set, and only the lifetime line when
        /// VerboseLog is set without full. A missing container gets the 'already cleared' line.
        /// </summary>
        public void DumpPresentationChoreography(ref StringBuilder strBuilder, SimulationEntityGUID attackerGUID, Boolean valid, Boolean full = false)
        {
            strBuilder.Append("\n \n --- Choreography --- \n \n");
            PresentationChoreographyActionContainer presentationChoreographyActionContainer = null;
            if (this.presentationChoreographyActions.TryGetValue(attackerGUID, out presentationChoreographyActionContainer))
            {
                if (full || !valid)
                {
                    String choreographyDump = presentationChoreographyActionContainer.Dump(true);
                    if (valid)
                    {
                        if (PresentationChoreographyAction.VerboseLog)
                        {
                            strBuilder.AppendFormat("[PresentationChoreography] Attacker {0} choreography ended correctly:\n{1}", attackerGUID, choreographyDump);
                        }
                    }
                    else
                    {
                        strBuilder.AppendFormat("[PresentationChoreography] Attacker {0} choreography did not end correctly:\n{1}", attackerGUID, choreographyDump);
                    }
                }
                else if (PresentationChoreographyAction.VerboseLog)
                {
                    strBuilder.AppendFormat("[PresentationChoreography] Attacker {0} choreography ended correctly in {1} seconds.", attackerGUID, presentationChoreographyActionContainer.ChoreographyLifetime);
                }
            }
            else
            {
                strBuilder.AppendFormat("[PresentationChoreography] Attacker {0} choreography is invalid or already cleared!", attackerGUID);
            }
        }

        /// <summary>
        /// The first CreateAction for an attacker creates and registers its container, so
        /// StartChoreography must come after at least one call. Actions are appended in the order
        /// the CreateActionsFor methods call this; each action is built from the sequence through
        /// CreateUnitAction before it is added.
        /// </summary>
        public T CreateAction<T>(ref FightSequence fightSequence, ActionScope actionScope, Boolean blockingAction = true) where T : UnitAction, new()
        {
            PresentationChoreographyActionContainer presentationChoreographyActionContainer = this.GetPresentationChoreographyActionContainer((SimulationEntityGUID)fightSequence.AttackerGUID);
            if (presentationChoreographyActionContainer == null)
            {
                presentationChoreographyActionContainer = new PresentationChoreographyActionContainer();
                this.presentationChoreographyActions.Add((SimulationEntityGUID)fightSequence.AttackerGUID, presentationChoreographyActionContainer);
            }
            T t = new T();
            t.CreateUnitAction(ref fightSequence, actionScope, blockingAction);
            presentationChoreographyActionContainer.AddAction(t);
            return t;
        }

        /// <summary>
        /// Hands the container the sequence and OnChoreographyActionsCompleted as its completion
        /// callback. Without a prior CreateAction it only logs an error and nothing starts.
        /// </summary>
        public void StartChoreography(ref FightSequence fightSequence)
        {
            PresentationChoreographyActionContainer presentationChoreographyActionContainer = this.GetPresentationChoreographyActionContainer((SimulationEntityGUID)fightSequence.AttackerGUID);
            if (presentationChoreographyActionContainer == null)
            {
                Diagnostics.LogError("[PresentationChoreography] StartChoreography failed due to invalid actionContainer!");
                return;
            }

            presentationChoreographyActionContainer.StartChoreography(ref fightSequence, new Action<FightSequence>(this.OnChoreographyActionsCompleted));
        }

        /// <summary>
        /// Stops matching containers but does not remove them; they stay in the dictionary until
        /// released.
        /// </summary>
        public void StopChoreographies(SimulationEntityGUID battleGUID)
        {
            foreach (KeyValuePair<SimulationEntityGUID, PresentationChoreographyActionContainer> pair in this.presentationChoreographyActions)
            {
                PresentationChoreographyActionContainer actionContainer = pair.Value;
                if (actionContainer.BattleGUID == battleGUID)
                {
                    actionContainer.StopChoreography();
                }
            }
        }

        /// <summary>
        /// True if any container of the battle reports running. It returns false when the battle
        /// has no containers at all.
        /// </summary>
        public Boolean IsChoreographyRunning(SimulationEntityGUID battleGUID)
        {
            Boolean isRunning = false;
            foreach (KeyValuePair<SimulationEntityGUID, PresentationChoreographyActionContainer> pair in this.presentationChoreographyActions)
            {
                PresentationChoreographyActionContainer actionContainer = pair.Value;
                if (actionContainer.BattleGUID == battleGUID)
                {
                    isRunning = (isRunning || actionContainer.IsRunning);
                }
            }

            return isRunning;
        }

        /// <summary>
        /// Every container is ticked first; GUIDs queued for removal, including any queued during
        /// this loop, are applied only after the enumeration has ended.
        /// </summary>
        protected void UpdateActionContainers()
        {
            foreach (var pair in presentationChoreographyActions)
            {
                pair.Value.UpdateActions();
            }

            // Remove cleared actions
            for (Int32 i = this.presentationChoreographiesToRemove.Count - 1; i >= 0; i--)
            {
                // Walking the queue from its end keeps RemoveAt from shifting entries that are
                // still to be processed.
                presentationChoreographyActions.Remove(this.presentationChoreographiesToRemove[i]);
                presentationChoreographiesToRemove.RemoveAt(i);
            }
        }

        #region Choreography => Curve

        /// <summary>
        /// Picks a point builder by the attacker unit's pawn count: one pawn uses the horse layout
        /// unless it is an animal or chariot, two and three pawns have their own layouts, and any
        /// other count logs an error and adds no builder points. The points are then densified with
        /// Catmull-Rom, and for pre-fight pairs the finished path replaces any earlier path stored
        /// for this attacker.
        /// </summary>
        public AttackTrajectoryInfo ComputeCavalryAttackTrajectory(PawnPair pair, ref PresentationUnitsFightData fightData, Boolean startFromCurrentPosition = false, PresentationPawn finalTarget = null)
        {
            PresentationPawn attacker = pair.AttackerPawn;
            AttackTrajectoryInfo trajectoryInfo = new AttackTrajectoryInfo
            {
                Pair = pair
            };
            // The builders only append, so the path is cleared before them.
            trajectoryInfo.ClearTrajectory();

            trajectoryInfo.Type = ChoreographyAttackTrajectory.Straight;
            Int32 attackerPawnLength = fightData.AttackerBattleUnit.PresentationUnit.Pawns.Count;
            if (attackerPawnLength == 1)
            {
                if (!attacker.IsAnimal && !attacker.IsChariot)
                {
                    this.ComputeCavalryAttackPointsWithOneHorse(attacker, fightData, trajectoryInfo.AttackPath, startFromCurrentPosition);
                }
                else
                {
                    this.ComputeCavalryAttackPointsWithOther(attacker, fightData, trajectoryInfo.AttackPath, startFromCurrentPosition);
                }
            }
            else if (attackerPawnLength == 2)
            {
                this.ComputeCavalryAttackPointsWithTwoHorses(attacker, fightData, trajectoryInfo.AttackPath, startFromCurrentPosition);
            }
            else if (attackerPawnLength == 3)
            {
                this.ComputeCavalryAttackPointsWithTreeHorses(attacker, fightData, trajectoryInfo.AttackPath, startFromCurrentPosition);
            }
            else
            {
                Diagnostics.LogError("Unmanaged amount of cavalry pawns! ({0})", attackerPawnLength);
            }

            // Reached through the instance DoStart registers. Every builder emits at least six
            // points, above the four that SmoothCurveCatmullRom needs, and
            // CavalryAttackPathSmoothness becomes its per-segment step count.
            Presentation.PresentationChoreographyController.SmoothCurveCatmullRom(trajectoryInfo.AttackPath, Presentation.PresentationChoreographyController.CavalryAttackPathSmoothness);

            // Only pre-fight pairs are recorded, because ComputeExtraAttackerPositions reads these
            // paths to place the pawns that did not get a pair.
            if (pair.IsPreFightPair)
            {
                if (!fightData.AttackTrajectoryByAttacker.ContainsKey(attacker))
                {
                    fightData.AttackTrajectoryByAttacker.Add(attacker, trajectoryInfo.AttackPath);
                }
                else
                {
                    fightData.AttackTrajectoryByAttacker[attacker] = trajectoryInfo.AttackPath;
                }
            }

            return trajectoryInfo;
        }

        /// <summary>
        /// Actions in order: wait until both units' pawns are available; unless moving and
        /// attacking, have the defender face the enemy with a teleporting formation move and start
        /// the attacker's coordinated movement now; then the cavalry fight and its post-fight step
        /// for the attacker.
        /// </summary>
        private void CreateActionsForCavalryFightSequence(ref FightSequence fightSequence)
        {
            PresentationUnit attackerUnit = fightSequence.AttackerBattleUnit.PresentationUnit;
            PresentationUnit defenderUnit = fightSequence.DefenderBattleUnit.PresentationUnit;
            // Move-and-attack counts only for Air and Land movement; any other movement type goes
            // through the face-enemy step.
            UnitMovementType movementType = attackerUnit.PresentationEntityHolder.GetMovementType(ref attackerUnit.CurrentMovementPath);
            Boolean isMoveAndAttack = attackerUnit.IsMoveAndAttack && (movementType == UnitMovementType.Air || movementType == UnitMovementType.Land);

            this.CreateAction<UnitActionWaitForPawnsAvailability>(ref fightSequence, ActionScope.Both, true);

            if (!isMoveAndAttack)
            {
                FormationMoveBehaviour formationMoveBehaviour = FormationMoveBehaviour.Teleport;
                UnitActionFaceEnemyParameters unitActionFaceEnemyParameters = new UnitActionFaceEnemyParameters(formationMoveBehaviour, FaceEnemyBehaviourFlag.Rotate | FaceEnemyBehaviourFlag.DontUpdateMetaState, 1f, 5f);
                this.CreateAction<UnitActionFaceEnemy>(ref fightSequence, ActionScope.Defender, true).SetUnitActionParameters(unitActionFaceEnemyParameters);
                fightSequence.AttackerBattleUnit.DoCoordinatePawnsAttackMovement(null);
            }

            this.CreateAction<UnitActionCavalryFightSequence>(ref fightSequence, ActionScope.Attacker, true);
            this.CreateAction<UnitActionCavalryPostFightSequence>(ref fightSequence, ActionScope.Attacker, true);
        }

        /// <summary>
        /// Builds the control points of one rider's loop around the defender tile. They are the
        /// start, a point beside the defender pawn nearest the front corner, two points on the
        /// segment between corners front+2 and front+3 pushed by the front offset, a point beside
        /// the pawn near corner front+5, a point behind the attacker tile, and the formation slot.
        /// Each pawn-relative point is shifted sideways by both half radii times
        /// Cavalry1HorseRadiusReductor so the rider passes beside the pawn.
        /// </summary>
        private void ComputeCavalryAttackPointsWithOneHorse(PresentationPawn attacker, PresentationUnitsFightData fightData, List<UnityEngine.Vector3> points, Boolean startFromCurrentPosition = false)
        {
            // Start
            UnityEngine.Vector3 startPosition = attacker.IsMoving(false, false) && !startFromCurrentPosition ? attacker.GetCurrentDestinationPoint(true) : attacker.Transform.position;
            // A moving pawn starts from its current destination, so the loop continues where the
            // running move ends; startFromCurrentPosition forces the live transform position
            // instead.
            points.Add(startPosition);
            Vector3 previousPosition = startPosition;

            WorldPosition worldPosition = fightData.DefenderBattleUnit.WorldPosition;
            WorldPosition attackerWorldPosition = fightData.AttackerBattleUnit.WorldPosition;
            // With more than one step, the last step's tile replaces the unit's current tile as
            // the place the rider returns to.
            if (fightData.AttackerBattleUnit.PresentationUnit.CurrentMovementPath.StepCount > 1)
            {
                attackerWorldPosition = new WorldPosition(fightData.AttackerBattleUnit.PresentationUnit.CurrentMovementPath.Steps[fightData.AttackerBattleUnit.PresentationUnit.CurrentMovementPath.StepCount - 1].TileIndex);
            }

            Vector3 attackerPosition = WorldPositionExtensions.ToVector3(attackerWorldPosition, true);
            Vector3 defenderPosition = WorldPositionExtensions.ToVector3(worldPosition, true);
            // Both tile centres are brought into the same cyclic frame as the start point, so
            // offsets combine without jumping across the wrap.
            Presentation.PresentationWorldController.UnifyPositionCyclicity(previousPosition, ref attackerPosition);
            Presentation.PresentationWorldController.UnifyPositionCyclicity(previousPosition, ref defenderPosition);

            Single curveFrontOffset = this.Cavalry1HorseCurveFrontOffset;
            Single curveBackOffset = this.Cavalry1HorseCurveBackOffset;
            Single curveInWidth = this.Cavalry1HorseCurveWidth;
            Single curveOutWidth = this.Cavalry1HorseCurveWidth;
            Single radiusReductor = this.Cavalry1HorseRadiusReductor;

            // Direction from the defender tile to the attacker tile; it is later cast to an int
            // and used as the front corner index.
            var direction = worldPosition.GetDirectionToNeighbour(attackerWorldPosition);
            // The direction vector is negated so it points from the attacker tile toward the
            // defender and is divided by 1.7; the offsets below are multiples of this vector.
            Vector3 forward = -UnityExtensions.ToXZVector3(HexagonExtension.ToVector2(direction)) / 1.7f;

            Vector3 frontOffset = -forward * curveFrontOffset;
            Vector3 backOffset = forward * curveBackOffset;

            // Perpendicular to forward on the ground plane, used for every sideways offset.
            Vector3 rotateVector = Quaternion.AngleAxis(90, Vector3.up) * forward;

            // Initialize
            Int32 frontHexagonCornerIndex = (Int32)direction;
            Vector3 middlePosition;
            Vector3 dummyPosition;
            PresentationPawn pawn;
            // Compute Horse Position
            middlePosition = this.GetPointRelativeToHexagonPoint(defenderPosition, frontHexagonCornerIndex);

            // Looks for the defender pawn nearest a point one forward step past the front corner.
            // This assumes the defender unit has at least one pawn, because the result is
            // dereferenced.
            pawn = PawnHelper.GetNearestPawnTo(middlePosition + forward, fightData.DefenderBattleUnit.PresentationUnit.Pawns, -1);
            dummyPosition = pawn.Transform.position;
            Presentation.PresentationWorldController.UnifyPositionCyclicity(previousPosition, ref dummyPosition);
            // Subtracting the perpendicular keeps the rider the sum of both half radii, scaled by
            // the reductor, to one side of that pawn.
            points.Add(dummyPosition - rotateVector * (attacker.HalfRadius + pawn.HalfRadius) * radiusReductor);
            // Other points
            middlePosition = this.GetPointRelativeToHexagonPoint(defenderPosition, (frontHexagonCornerIndex + 2) % 6);
            pawn = PawnHelper.GetNearestPawnTo(middlePosition - forward, fightData.DefenderBattleUnit.PresentationUnit.Pawns, -1);
            dummyPosition = pawn.Transform.position;
            Presentation.PresentationWorldController.UnifyPositionCyclicity(previousPosition, ref dummyPosition);
            dummyPosition = dummyPosition - rotateVector * (attacker.HalfRadius + pawn.HalfRadius) * radiusReductor;
            // Projecting onto the line through corners front+2 and front+3 pins this pass to that
            // hexagon edge line; Vector3.Project does not clamp, so the point may lie past either
            // corner.
            dummyPosition = this.GetPointProjectedToHexagonSegment(dummyPosition, defenderPosition, (frontHexagonCornerIndex + 2) % 6, (frontHexagonCornerIndex + 3) % 6);
            dummyPosition += frontOffset;
            points.Add(dummyPosition);

            middlePosition = this.GetPointRelativeToHexagonPoint(defenderPosition, (frontHexagonCornerIndex + 3) % 6);
            pawn = PawnHelper.GetNearestPawnTo(middlePosition - forward, fightData.DefenderBattleUnit.PresentationUnit.Pawns, -1);
            dummyPosition = pawn.Transform.position;
            Presentation.PresentationWorldController.UnifyPositionCyclicity(previousPosition, ref dummyPosition);
            // Added rather than subtracted here, so the second point on that edge sits on the
            // other side of its pawn, turning the path around the tile.
            dummyPosition = dummyPosition + rotateVector * (attacker.HalfRadius + pawn.HalfRadius) * radiusReductor;
            dummyPosition = this.GetPointProjectedToHexagonSegment(dummyPosition, defenderPosition, (frontHexagonCornerIndex + 2) % 6, (frontHexagonCornerIndex + 3) % 6);
            dummyPosition += frontOffset;
            points.Add(dummyPosition);

            middlePosition = this.GetPointRelativeToHexagonPoint(defenderPosition, (frontHexagonCornerIndex + 5) % 6);
            pawn = PawnHelper.GetNearestPawnTo(middlePosition + forward, fightData.DefenderBattleUnit.PresentationUnit.Pawns, -1);
            dummyPosition = pawn.Transform.position;
            Presentation.PresentationWorldController.UnifyPositionCyclicity(previousPosition, ref dummyPosition);
            dummyPosition = dummyPosition + rotateVector * (attacker.HalfRadius + pawn.HalfRadius) * radiusReductor;
            points.Add(dummyPosition);

            // Back curve
            middlePosition = this.GetPointRelativeToHexagonPoint(attackerPosition, (frontHexagonCornerIndex + 5) % 6);
            // The back offset pushes this point along forward, which points toward the defender,
            // giving the rider room before it rejoins its formation.
            middlePosition += backOffset;
            points.Add(middlePosition);

            // Formation point
            Vector3 formationPointArrival = attacker.Dummy.GetTheoreticalPosition(attackerPosition, (Single)attacker.PresentationUnit.FormationAngle, false);
            // The formation slot is taken at the attacker's destination tile with the unit's
            // formation angle, then brought into the start point's cyclic frame.
            Presentation.PresentationWorldController.UnifyPositionCyclicity(previousPosition, ref formationPointArrival);

            // Arrival point
            middlePosition = this.GetPointProjectedToHexagonSegment(formationPointArrival, attackerPosition, frontHexagonCornerIndex, (frontHexagonCornerIndex + 5) % 6);
            // The projection of the slot onto the corner front to front+5 line, shifted by the
            // back offset, gives a lead-in point for the final approach.
            middlePosition += backOffset;
            // The lead-in point is kept only when it is more than one unit from the slot; a
            // squared distance of 1 or less would add a near-duplicate point that kinks the
            // spline.
            if ((formationPointArrival - middlePosition).sqrMagnitude > 1.0f)
            {
                points.Add(middlePosition);
            }
            points.Add(formationPointArrival);
        }

        /// <summary>
        /// Builds a U-shaped path for single animals and chariots: an optional chariot lead-in, an
        /// entry point at corner front+5 pushed sideways, four corners front+4 down to front+1
        /// scaled by innerFactor, an exit point at the front corner pushed the other way, a point
        /// behind the attacker tile, and the formation slot. For example, Cavalry1AnimalInnerFactor
        /// 0.2 gives innerFactor 0.8, so the four inner points sit at 80% of the hexagon's corner
        /// distance.
        /// </summary>
        private void ComputeCavalryAttackPointsWithOther(PresentationPawn attacker, PresentationUnitsFightData fightData, List<UnityEngine.Vector3> points, Boolean startFromCurrentPosition = false)
        {
            // Start
            UnityEngine.Vector3 startPosition = attacker.IsMoving(false, false) && !startFromCurrentPosition ? attacker.GetCurrentDestinationPoint(true) : attacker.Transform.position;
            // As in the horse layout, a moving pawn starts from its current destination unless
            // startFromCurrentPosition is set.
            points.Add(startPosition);
            Vector3 previousPosition = startPosition;

            WorldPosition worldPosition = fightData.DefenderBattleUnit.WorldPosition;
            WorldPosition attackerWorldPosition = fightData.AttackerBattleUnit.WorldPosition;
            if (fightData.AttackerBattleUnit.PresentationUnit.CurrentMovementPath.StepCount > 1)
            {
                attackerWorldPosition = new WorldPosition(fightData.AttackerBattleUnit.PresentationUnit.CurrentMovementPath.Steps[fightData.AttackerBattleUnit.PresentationUnit.CurrentMovementPath.StepCount - 1].TileIndex);
            }

            Vector3 attackerPosition = WorldPositionExtensions.ToVector3(attackerWorldPosition, true);
            Vector3 defenderPosition = WorldPositionExtensions.ToVector3(worldPosition, true);
            Presentation.PresentationWorldController.UnifyPositionCyclicity(previousPosition, ref attackerPosition);
            Presentation.PresentationWorldController.UnifyPositionCyclicity(previousPosition, ref defenderPosition);

            // A non-animal, non-chariot pawn that reaches this method keeps the horse back offset
            // and widths, innerFactor 1 and no lead-in.
            Single curveFrontOffset = 0f;
            Single curveHalfLength = 0f;
            Single curveBackOffset = this.Cavalry1HorseCurveBackOffset;
            Single curveInWidth = this.Cavalry1HorseCurveWidth;
            Single curveOutWidth = this.Cavalry1HorseCurveWidth;
            Single innerFactor = 1f;

            if (attacker.IsAnimal)
            {
                curveBackOffset = this.Cavalry1AnimalCurveBackOffset;
                curveInWidth = this.Cavalry1AnimalCurveWidth;
                // The exit width is negated, so entry and exit lean to opposite sides of forward
                // and the path forms a U instead of a straight pass.
                curveOutWidth = -this.Cavalry1AnimalCurveWidth;
                innerFactor = 1f - this.Cavalry1AnimalInnerFactor;
            }
            else if (attacker.IsChariot)
            {
                // Only chariots set a front offset, so only they get the extra straight start
                // point; animals leave it at zero.
                curveFrontOffset = this.Cavalry1ChariotStartLength;
                curveHalfLength = this.Cavalry1ChariotStartOffset;
                curveBackOffset = this.Cavalry1ChariotCurveBackOffset;
                curveInWidth = this.Cavalry1ChariotEnterOffset;
                curveOutWidth = -this.Cavalry1ChariotExitOffset;
                innerFactor = 1f - this.Cavalry1ChariotInnerFactor;
            }

            var direction = worldPosition.GetDirectionToNeighbour(attackerWorldPosition);
            Vector3 forward = -UnityExtensions.ToXZVector3(HexagonExtension.ToVector2(direction)) / 1.7f;

            Vector3 backOffset = forward * curveBackOffset;

            Vector3 rotateVector = Quaternion.AngleAxis(90, Vector3.up) * forward;
            Vector3 curveInOffset = rotateVector * curveInWidth;
            Vector3 curveOutOffset = rotateVector * curveOutWidth;

            // Initialize
            Int32 frontHexagonCornerIndex = (Int32)direction;
            // The direction's value doubles as a corner index; adding k and taking the result
            // modulo 6 walks k corners around the hexagon.
            Vector3 dummyPosition;
            if (curveFrontOffset > 0f)
            {
                // The chariot lead-in point lies StartLength along forward and StartOffset
                // sideways from the start.
                points.Add(startPosition + forward * curveFrontOffset + rotateVector * curveHalfLength);
            }
            // Compute Horse Position
            dummyPosition = this.GetPointRelativeToHexagonPoint(defenderPosition, (frontHexagonCornerIndex + 5) % 6);
            dummyPosition += curveInOffset;
            points.Add(dummyPosition);

            // Corners (front+4) to (front+1), in decreasing order, trace the inner arc of the U
            // around the defender tile.
            for (Int32 i = 0; i < 4; ++i)
            {
                dummyPosition = this.GetPointRelativeToHexagonPoint(defenderPosition, (frontHexagonCornerIndex + 4 - i) % 6, innerFactor);
                points.Add(dummyPosition);
            }

            dummyPosition = this.GetPointRelativeToHexagonPoint(defenderPosition, frontHexagonCornerIndex);
            dummyPosition += curveOutOffset;
            points.Add(dummyPosition);

            dummyPosition = this.GetPointRelativeToHexagonPoint(attackerPosition, frontHexagonCornerIndex);
            dummyPosition += backOffset;
            points.Add(dummyPosition);

            // Formation point
            Vector3 formationPointArrival = attacker.Dummy.GetTheoreticalPosition(attackerPosition, (Single)attacker.PresentationUnit.FormationAngle, false);
            Presentation.PresentationWorldController.UnifyPositionCyclicity(previousPosition, ref formationPointArrival);

            // Arrival point
            dummyPosition = this.GetPointProjectedToHexagonSegment(formationPointArrival, attackerPosition, frontHexagonCornerIndex, (frontHexagonCornerIndex + 5) % 6);
            dummyPosition += backOffset;
            // As in the horse layout, the lead-in is dropped when it lies within one unit of the
            // formation slot.
            if ((formationPointArrival - dummyPosition).sqrMagnitude > 1.0f)
            {
                points.Add(dummyPosition);
            }
            points.Add(formationPointArrival);
        }

        /// <summary>
        /// Builds the path of one rider in a two-pawn unit. It picks a side so the two riders split
        /// left and right, places a point beside the defender pawn near the chosen front corner,
        /// adds an optional chicane point, and adds a point on the far edge line. It then swings
        /// out on the opposite side, passes behind the attacker tile, and returns to the formation
        /// slot.
        /// </summary>
        private void ComputeCavalryAttackPointsWithTwoHorses(PresentationPawn attacker, PresentationUnitsFightData fightData, List<UnityEngine.Vector3> points, Boolean startFromCurrentPosition = false)
        {
            // Start
            UnityEngine.Vector3 startPosition = attacker.IsMoving(false, false) && !startFromCurrentPosition ? attacker.GetCurrentDestinationPoint(true) : attacker.Transform.position;
            points.Add(startPosition);
            Vector3 previousPosition = startPosition;

            WorldPosition worldPosition = fightData.DefenderBattleUnit.WorldPosition;
            WorldPosition attackerWorldPosition = fightData.AttackerBattleUnit.WorldPosition;
            if (fightData.AttackerBattleUnit.PresentationUnit.CurrentMovementPath.StepCount > 1)
            {
                attackerWorldPosition = new WorldPosition(fightData.AttackerBattleUnit.PresentationUnit.CurrentMovementPath.Steps[fightData.AttackerBattleUnit.PresentationUnit.CurrentMovementPath.StepCount - 1].TileIndex);
            }

            Vector3 attackerPosition = WorldPositionExtensions.ToVector3(attackerWorldPosition, true);
            Vector3 defenderPosition = WorldPositionExtensions.ToVector3(worldPosition, true);
            Presentation.PresentationWorldController.UnifyPositionCyclicity(previousPosition, ref attackerPosition);
            Presentation.PresentationWorldController.UnifyPositionCyclicity(previousPosition, ref defenderPosition);

            Single curveFrontOffset = 0f;
            Single curveHalfLength = 0f;
            Single innerFactor = 0.5f;
            Single outerFactor = 0.5f;

            Single radiusReductor = this.Cavalry2HorsesRadiusReductor;
            TrajectorySide side = TrajectorySide.Right;
            var pawns = fightData.AttackerBattleUnit.PresentationUnit.Pawns;
            PresentationPawn firstPawn = null;
            TrajectorySide firstPawnSide = TrajectorySide.Center;
            // The first of the two pawns whose row index is not 0 decides the split: column 0
            // means Left, any other column means Right. If neither qualifies, firstPawn stays null
            // and both riders take Right.
            for (Int32 i = 0; i < 2; ++i)
            {
                PresentationPawn pawn = pawns[i];
                if (pawn.Dummy.RowIndex != 0)
                {
                    firstPawn = pawn;
                    if (pawn.Dummy.ColumnIndex == 0)
                    {
                        firstPawnSide = TrajectorySide.Left;
                        break;
                    }
                    else
                    {
                        firstPawnSide = TrajectorySide.Right;
                        break;
                    }
                }
            }
            if (attacker == firstPawn)
            {
                side = firstPawnSide;
            }
            else
            {
                // The other rider takes the opposite side, so a Left first pawn sends this one
                // Right.
                side = firstPawnSide == TrajectorySide.Right ? TrajectorySide.Left : TrajectorySide.Right;
            }

            innerFactor = this.Cavalry2HorsesInCurveWidth;
            outerFactor = this.Cavalry2HorsesOutCurveWidth;
            curveFrontOffset = this.Cavalry2HorsesCurveFrontOffset;
            curveHalfLength = this.Cavalry2HorsesCurveBackOffset;

            var direction = worldPosition.GetDirectionToNeighbour(attackerWorldPosition);
            Vector3 forward = -UnityExtensions.ToXZVector3(HexagonExtension.ToVector2(direction)) / 1.7f;

            Vector3 frontOffset = -forward * curveFrontOffset;
            Vector3 backOffset = forward * curveHalfLength;

            Vector3 rotateVector = Quaternion.AngleAxis(90, Vector3.up) * forward;
            Vector3 innerOffset = rotateVector * innerFactor;
            Vector3 outerOffset = rotateVector * outerFactor;

            // Initialize
            Int32 frontHexagonCornerIndex = (Int32)direction;
            Vector3 middlePosition;
            PresentationPawn pawnNearby;
            Vector3 nearbyPosition;
            Vector3 dummyPosition;
            // Compute Horse Position
            switch (side)
            {
                case TrajectorySide.Left:
                    middlePosition = this.GetPointRelativeToHexagonPoint(defenderPosition, (frontHexagonCornerIndex + 5) % 6);
                    break;
                case TrajectorySide.Right:
                    middlePosition = this.GetPointRelativeToHexagonPoint(defenderPosition, frontHexagonCornerIndex);
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
            // Reference pawn near the chosen front corner, looked up one forward step past it; the
            // defender unit must have pawns.
            pawnNearby = PawnHelper.GetNearestPawnTo(middlePosition + forward, fightData.DefenderBattleUnit.PresentationUnit.Pawns, -1);
            nearbyPosition = pawnNearby.Transform.position;
            Presentation.PresentationWorldController.UnifyPositionCyclicity(previousPosition, ref nearbyPosition);
            PresentationPawn firstPawnNearby = pawnNearby;
            // The sign of the cross product's y tells on which side of forward the start lies.
            // Mathf.Sign returns 1 for 0, so a start exactly on the line counts as positive.
            Single approachSide = Mathf.Sign(-Vector3.Cross(forward, startPosition - nearbyPosition).y);
            // Flipping the perpendicular by that sign mirrors every later sideways offset to match
            // the side of approach.
            rotateVector *= approachSide;
            dummyPosition = nearbyPosition - rotateVector * (attacker.HalfRadius + pawnNearby.HalfRadius) * radiusReductor;
            points.Add(dummyPosition);
            // Other points
            switch (side)
            {
                case TrajectorySide.Left:
                    middlePosition = this.GetPointRelativeToHexagonPoint(defenderPosition, (frontHexagonCornerIndex + 3) % 6);
                    break;
                case TrajectorySide.Right:
                    middlePosition = this.GetPointRelativeToHexagonPoint(defenderPosition, (frontHexagonCornerIndex + 2) % 6);
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }

            pawnNearby = PawnHelper.GetNearestPawnTo(middlePosition - forward, fightData.DefenderBattleUnit.PresentationUnit.Pawns, -1);
            nearbyPosition = pawnNearby.Transform.position;
            Presentation.PresentationWorldController.UnifyPositionCyclicity(previousPosition, ref nearbyPosition);
            dummyPosition = nearbyPosition - rotateVector * (attacker.HalfRadius + pawnNearby.HalfRadius) * radiusReductor;
            // The chicane point is only considered when the far-corner lookup found a different
            // pawn from the first one.
            if (pawnNearby != firstPawnNearby)
            {
                Vector3 firstNearbyPosition = firstPawnNearby.Transform.position;
                Presentation.PresentationWorldController.UnifyPositionCyclicity(previousPosition, ref firstNearbyPosition);
                Vector3 nearbyDelta = nearbyPosition - firstNearbyPosition;
                // The point is kept when the line between the two reference pawns runs close
                // enough to forward; for example, a threshold of 0.5 accepts up to 60 degrees.
                if (Vector3.Dot(forward.normalized, nearbyDelta.normalized) > this.Cavalry2HorsesChicaneThreshold)
                {
                    points.Add(dummyPosition);
                }
            }

            // The next point is the pass projected onto the front+2 to front+3 line and moved by
            // the front offset.
            dummyPosition = this.GetPointProjectedToHexagonSegment(dummyPosition, defenderPosition, (frontHexagonCornerIndex + 2) % 6, (frontHexagonCornerIndex + 3) % 6);
            dummyPosition += frontOffset;
            // Within 2 units of the previous point (squared distance 4 or less) it replaces that
            // point instead of adding a near-duplicate.
            if ((points[points.Count - 1] - dummyPosition).sqrMagnitude <= 4)
            {
                points[points.Count - 1] = dummyPosition;
            }
            else
            {
                points.Add(dummyPosition);
            }

            // The inner offset leans toward the side of the defender tile centre relative to the
            // last reference pawn, keeping the turn tight around the unit.
            Single pathSide = 0 < Vector3.Cross(forward, (defenderPosition - nearbyPosition)).y ? 1 : -1;
            points.Add(dummyPosition + innerOffset * pathSide);

            TrajectorySide outSide;
            // The outward swing uses the side opposite the entry side, with a fixed sign.
            if (side == TrajectorySide.Right)
            {
                outSide = TrajectorySide.Left;
                pathSide = 1;
            }
            else
            {
                outSide = TrajectorySide.Right;
                pathSide = -1;
            }
            switch (outSide)
            {
                case TrajectorySide.Left:
                    dummyPosition = this.GetPointRelativeToHexagonPoint(attackerPosition, (frontHexagonCornerIndex + 5) % 6);
                    break;
                case TrajectorySide.Right:
                    dummyPosition = this.GetPointRelativeToHexagonPoint(attackerPosition, frontHexagonCornerIndex);
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
            dummyPosition = dummyPosition + backOffset;
            points.Add(dummyPosition - outerOffset * pathSide);

            // Formation point
            Vector3 formationPointArrival = attacker.Dummy.GetTheoreticalPosition(attackerPosition, (Single)attacker.PresentationUnit.FormationAngle, false);
            Presentation.PresentationWorldController.UnifyPositionCyclicity(previousPosition, ref formationPointArrival);
            dummyPosition = this.GetPointProjectedToHexagonSegment(formationPointArrival, attackerPosition, frontHexagonCornerIndex, (frontHexagonCornerIndex + 5) % 6);
            dummyPosition = dummyPosition + backOffset;
            // Only a quarter of the outer offset is kept at the lead-in to the slot, easing the
            // rider back into formation.
            points.Add(dummyPosition - outerOffset * pathSide * 0.25f);
            points.Add(formationPointArrival);
        }

        /// <summary>
        /// Builds the path of one rider in a three-pawn unit. The pawn at row 1, column 0 runs
        /// Left, the one at row 1, column 1 runs Right, and every other pawn takes the Center
        /// layout, which uses edge midpoints instead of corners. Each rider enters on its inner
        /// offset, crosses the far side, swings out on its outer offset, passes behind the attacker
        /// tile and ends at its slot.
        /// </summary>
        private void ComputeCavalryAttackPointsWithTreeHorses(PresentationPawn attacker, PresentationUnitsFightData fightData, List<UnityEngine.Vector3> points, Boolean startFromCurrentPosition = false)
        {
            // Start
            UnityEngine.Vector3 startPosition = attacker.IsMoving(false, false) && !startFromCurrentPosition ? attacker.GetCurrentDestinationPoint(true) : attacker.Transform.position;
            points.Add(startPosition);
            Vector3 previousPosition = startPosition;

            WorldPosition worldPosition = fightData.DefenderBattleUnit.WorldPosition;
            WorldPosition attackerWorldPosition = fightData.AttackerBattleUnit.WorldPosition;
            if (fightData.AttackerBattleUnit.PresentationUnit.CurrentMovementPath.StepCount > 1)
            {
                attackerWorldPosition = new WorldPosition(fightData.AttackerBattleUnit.PresentationUnit.CurrentMovementPath.Steps[fightData.AttackerBattleUnit.PresentationUnit.CurrentMovementPath.StepCount - 1].TileIndex);
            }

            Vector3 attackerPosition = WorldPositionExtensions.ToVector3(attackerWorldPosition, true);
            Vector3 defenderPosition = WorldPositionExtensions.ToVector3(worldPosition, true);
            Presentation.PresentationWorldController.UnifyPositionCyclicity(previousPosition, ref attackerPosition);
            Presentation.PresentationWorldController.UnifyPositionCyclicity(previousPosition, ref defenderPosition);

            Single curveFrontOffset = 0f;
            Single curveHalfLength = 0f;
            Single innerFactor = 0.5f;
            Single outerFactor = 0.5f;

            TrajectorySide side = TrajectorySide.Center;
            // The signs of the inner and outer widths differ between the two sides, so the Left
            // and Right riders mirror each other around the centre rider.
            if (attacker.Dummy.RowIndex == 1 && attacker.Dummy.ColumnIndex == 0)
            {
                side = TrajectorySide.Left;
                curveFrontOffset = this.Cavalry3HorsesSideCurveFrontOffset;
                curveHalfLength = this.Cavalry3HorsesSideCurveBackOffset;
                innerFactor = this.Cavalry3HorsesSideInCurveWidth;
                outerFactor = -this.Cavalry3HorsesSideOutCurveWidth;
            }
            else if (attacker.Dummy.RowIndex == 1 && attacker.Dummy.ColumnIndex == 1)
            {
                side = TrajectorySide.Right;
                curveFrontOffset = this.Cavalry3HorsesSideCurveFrontOffset;
                curveHalfLength = this.Cavalry3HorsesSideCurveBackOffset;
                innerFactor = -this.Cavalry3HorsesSideInCurveWidth;
                outerFactor = this.Cavalry3HorsesSideOutCurveWidth;
            }
            else
            {
                side = TrajectorySide.Center;
                curveFrontOffset = this.Cavalry3HorsesCenterFrontOffset;
                curveHalfLength = this.Cavalry3HorsesCenterBackOffset;
                innerFactor = -this.Cavalry3HorsesCenterInCurveWidth;
                outerFactor = this.Cavalry3HorsesCenterOutCurveWidth;
            }

            var direction = worldPosition.GetDirectionToNeighbour(attackerWorldPosition);
            Vector3 forward = -UnityExtensions.ToXZVector3(HexagonExtension.ToVector2(direction)) / 1.7f;

            Vector3 frontOffset = -forward * curveFrontOffset;
            Vector3 backOffset = forward * curveHalfLength;

            Vector3 rotateVector = Quaternion.AngleAxis(90, Vector3.up) * forward;
            Vector3 innerOffset = rotateVector * innerFactor;
            Vector3 outerOffset = rotateVector * outerFactor;

            // Initialize
            Int32 frontHexagonCornerIndex = (Int32)direction;
            Vector3 middlePosition;
            Vector3 dummyPosition;
            PresentationPawn pawnNearby;
            // Compute Horse Position
            switch (side)
            {
                case TrajectorySide.Left:
                    middlePosition = this.GetPointRelativeToHexagonPoint(defenderPosition, (frontHexagonCornerIndex + 5) % 6);
                    break;
                case TrajectorySide.Right:
                    middlePosition = this.GetPointRelativeToHexagonPoint(defenderPosition, frontHexagonCornerIndex);
                    break;
                case TrajectorySide.Center:
                    middlePosition = this.GetPointRelativeToHexagonSegment(defenderPosition, frontHexagonCornerIndex, (frontHexagonCornerIndex + 5) % 6);
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
            // One forward step toward the defender is added to the entry anchor before any offset.
            middlePosition += forward;
            // The centre rider's first point sits beside the defender pawn nearest the tile
            // centre, offset by both half radii times Cavalry3HorsesRadiusReductor, rather than at
            // the anchor.
            if (side == TrajectorySide.Center)
            {
                pawnNearby = PawnHelper.GetNearestPawnTo(defenderPosition, fightData.DefenderBattleUnit.PresentationUnit.Pawns, -1);
                dummyPosition = pawnNearby.Transform.position;
                Presentation.PresentationWorldController.UnifyPositionCyclicity(previousPosition, ref dummyPosition);
                dummyPosition = dummyPosition - rotateVector * (attacker.HalfRadius + pawnNearby.HalfRadius) * Cavalry3HorsesRadiusReductor;
                points.Add(dummyPosition);
            }
            else
            {
                points.Add(middlePosition + innerOffset);
            }
            // Other points
            switch (side)
            {
                case TrajectorySide.Left:
                    dummyPosition = this.GetPointRelativeToHexagonPoint(defenderPosition, (frontHexagonCornerIndex + 3) % 6);
                    break;
                case TrajectorySide.Right:
                    dummyPosition = this.GetPointRelativeToHexagonPoint(defenderPosition, (frontHexagonCornerIndex + 2) % 6);
                    break;
                case TrajectorySide.Center:
                    dummyPosition = this.GetPointRelativeToHexagonSegment(defenderPosition, (frontHexagonCornerIndex + 2) % 6, (frontHexagonCornerIndex + 3) % 6);
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
            // The front offset moves the far-side anchor; the inner and outer points then straddle
            // it.
            dummyPosition += frontOffset;
            points.Add(dummyPosition + innerOffset);
            points.Add(dummyPosition + outerOffset);

            // Returning to the entry anchor on the outer offset closes the loop around the
            // defender tile.
            points.Add(middlePosition + outerOffset);

            // Attacker Position
            switch (side)
            {
                case TrajectorySide.Left:
                    dummyPosition = this.GetPointRelativeToHexagonPoint(attackerPosition, (frontHexagonCornerIndex + 5) % 6);
                    break;
                case TrajectorySide.Right:
                    dummyPosition = this.GetPointRelativeToHexagonPoint(attackerPosition, frontHexagonCornerIndex);
                    break;
                case TrajectorySide.Center:
                    dummyPosition = this.GetPointRelativeToHexagonSegment(attackerPosition, frontHexagonCornerIndex, (frontHexagonCornerIndex + 5) % 6);
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
            // The back point behind the attacker tile is used twice, once on each offset, giving
            // the swing back into formation.
            dummyPosition += backOffset;
            points.Add(dummyPosition + outerOffset);
            points.Add(dummyPosition + innerOffset);

            // Formation point
            Single angle = Vector3.SignedAngle(Vector3.forward, forward, Vector3.up);
            // Unlike the other layouts, the slot is computed with the angle of forward itself and
            // a true flag, so it faces the defender tile rather than the unit's stored formation
            // angle.
            Vector3 formationPointArrival = attacker.Dummy.GetTheoreticalPosition(attackerPosition, angle, true);
            Presentation.PresentationWorldController.UnifyPositionCyclicity(previousPosition, ref formationPointArrival);
            points.Add(formationPointArrival);
        }

        /// <summary>
        /// Adds a hexagon corner, scaled by offsetFactor, to the tile centre, mapping the corner's
        /// y onto world z. A factor of 1 gives the corner itself; a factor of 0.5 gives the point
        /// halfway from centre to corner. Height is left unchanged.
        /// </summary>
        private Vector3 GetPointRelativeToHexagonPoint(Vector3 hexagonPosition, Int32 indexPoint, Single offsetFactor = 1f)
        {
            Vector3 point = hexagonPosition;
            point.x += HexagonMath.WorldHexagon.Points[indexPoint].x * offsetFactor;
            point.z += HexagonMath.WorldHexagon.Points[indexPoint].y * offsetFactor;
            return point;
        }

        /// <summary>
        /// Midpoint of two corners at the same scale; for adjacent indices it is the middle of that
        /// hexagon edge.
        /// </summary>
        private Vector3 GetPointRelativeToHexagonSegment(Vector3 hexagonPosition, int firstIndexPoint, int secondIndexPoint, Single offsetFactor = 1f)
        {
            Vector3 point0 = hexagonPosition;
            point0.x += HexagonMath.WorldHexagon.Points[firstIndexPoint].x * offsetFactor;
            point0.z += HexagonMath.WorldHexagon.Points[firstIndexPoint].y * offsetFactor;

            Vector3 point1 = hexagonPosition;
            point1.x += HexagonMath.WorldHexagon.Points[secondIndexPoint].x * offsetFactor;
            point1.z += HexagonMath.WorldHexagon.Points[secondIndexPoint].y * offsetFactor;

            return (point0 + point1) / 2f;
        }

        /// <summary>
        /// Projects point onto the infinite line through two corners. Vector3.Project does not
        /// clamp, so the result can lie beyond the corners when point is outside the segment's
        /// span.
        /// </summary>
        private Vector3 GetPointProjectedToHexagonSegment(Vector3 point, Vector3 hexagonPosition, Int32 firstIndexPoint, Int32 secondIndexPoint, Single offsetFactor = 1f)
        {
            Vector3 point0 = hexagonPosition;
            point0.x += HexagonMath.WorldHexagon.Points[firstIndexPoint].x * offsetFactor;
            point0.z += HexagonMath.WorldHexagon.Points[firstIndexPoint].y * offsetFactor;

            Vector3 point1 = hexagonPosition;
            point1.x += HexagonMath.WorldHexagon.Points[secondIndexPoint].x * offsetFactor;
            point1.z += HexagonMath.WorldHexagon.Points[secondIndexPoint].y * offsetFactor;

            Vector3 projection = Vector3.Project(point - point0, point1 - point0);

            return point0 + projection;
        }
        #endregion

        #region FightActions

        /// <summary>
        /// Estimates how long a striker's attack runs before its victim should die. An
        /// RLUDS-capable pawn sums its variation's idle-to-start transition and start state. A pawn
        /// without PreparedAttack uses prepared state 0. Otherwise the transition into the attack
        /// is counted only when the pawn is not already in attack idle, plus
        /// PreparedAttackDeathNormalizedTime of the loop; for example, 0.5 s plus 0.4 of 2 s gives
        /// 1.3 s.
        /// </summary>
        public static Single GetAttackToDeathAnimationDuration(PresentationPawn pawn, Boolean rememberRLUDSChoice)
        {
            PresentationSubPawn subPawn = pawn.FighterSubPawns[0];
            // This reads state durations from the first fighter sub-pawn's animator only.
            if (pawn.CanRLUDS())
            {
                Int32 rludsVariation = (Int32)pawn.GetRLUDSVariationValue(Cyrotor.Mercury.Data.World.RLUDSFlag.None);
                if (rememberRLUDSChoice)
                {
                    // Storing the variation makes the next RLUDS animation use the same choice
                    // this estimate was based on.
                    pawn.ForcedNextRLUDSChoice = rludsVariation;
                }
                // Each variation owns five consecutive hashes, so variation 2 reads indices 10 and
                // 11.
                Int32 nameHashIndex = rludsVariation * 5;
                Single attackStartTime = subPawn.PawnAnimator.GetStateDuration(attackStateNameHash[nameHashIndex]);
                Single attackEndTime = subPawn.PawnAnimator.GetStateDuration(attackStateNameHash[nameHashIndex + 1]);
                return attackStartTime + attackEndTime;
            }

            if ((pawn.AnimationCapabilitiesAllFighters & PawnAnimationCapability.PreparedAttack) != PawnAnimationCapability.PreparedAttack)
            {
                return subPawn.PawnAnimator.GetStateDuration(preparedAttackStateNameHash[0]);
            }

            Boolean isUsingPreparedAttack = subPawn.PawnAnimator.GetBool(AnimationVariableNames.Fighting);
            Boolean isInAttackIdle = pawn.AttackFSM.IsInAttackIdle;
            Single duration = 0;
            if (!isInAttackIdle)
            {
                // The Fighting bool selects between the two transition clips, index 1 when set and
                // index 3 otherwise; the loop clip follows at 2 or 4.
                Int32 clipIndex = isUsingPreparedAttack ? 1 : 3;
                Single attackIdleToAttack = subPawn.PawnAnimator.GetStateDuration(preparedAttackStateNameHash[clipIndex]);
                duration += attackIdleToAttack;
            }

            Int32 idleAltIndex = isUsingPreparedAttack ? 2 : 4;
            Single attackStart = subPawn.PawnAnimator.GetStateDuration(preparedAttackStateNameHash[idleAltIndex]);
            duration += attackStart * Presentation.PresentationChoreographyController.PreparedAttackDeathNormalizedTime;
            return duration;
        }

        /// <summary>
        /// Turns one striker into a chain of RLUDS hits on several nearby enemies. It returns null
        /// when the role is not chain-compatible, the striker is ranged or cannot RLUDS, or too few
        /// kills or enemies remain. Otherwise it locks the striker, each chained victim and each
        /// extra victim, writes the reduced counters back with SetData, and returns a pawn action
        /// whose timeline holds charge moves and one RLUDS event in time order.
        /// </summary>
        public PawnActionUpdateChainRLUDSChoreography CreateChainedChoreography(PresentationPawn striker, ChoreographyRoleType strikerUnitRole, PresentationUnitsFightData fightData, UnitAction unitAction, Int32 groupAction)
        {
            // Should we chain this choreography?
            if ((fightData.ChainedChoreographyCompatibility & strikerUnitRole) != strikerUnitRole || 
                striker.IsRangedPawn || 
                !striker.CanRLUDS())
            {
                // Leaving early changes no counters and locks no pawns, so the caller can fall
                // back to a normal fight.
                return null;
            }

            fightData.GetData(striker, strikerUnitRole, out Int32 pawnsToKillCount, out List<PresentationPawn> availableEnemies, out Int32 pawnsToKillExtraCount,
                out Int32 defensePawnIntactCount, out List<PresentationPawn> availablePawns, out Int32 pawnPerDamage);

            // Defense pawns are still intact, so don't chain atm
            Int32 enemiesAvailableForChain = availableEnemies.Count;
            // With at least two defence pawns still intact and every available enemy due to die,
            // one enemy is held back from the chain. For example, 4 to kill, 4 available and 2
            // intact leaves 3 for chaining.
            if (defensePawnIntactCount >= 2 && pawnsToKillCount == enemiesAvailableForChain)
            {
                enemiesAvailableForChain--;
            }

            // A chain needs at least two kills and more than two candidates; 3 kills with 3
            // candidates and 2 intact pawns drops to 2 candidates and returns null.
            if (pawnsToKillCount < 2 || enemiesAvailableForChain <= 2)
            {
                return null;
            }

            // Remove striker from the pawn pool
            availablePawns.Remove(striker);
            // From here on the striker is reserved; the flags block idle-alt animations and other
            // choreographies from taking it.
            striker.IsLockedByChoreography = true;
            striker.ForbidIdleAlt = true;

            // Distance chaining computation
            // What is the actual maximum numbers of char that can be chained? Defined by the configured ratio of pawns to kill
            Int32 maximumChaingLength = pawnsToKillCount;
            if (pawnsToKillCount > 3 && pawnPerDamage > 1)
            {
                maximumChaingLength = Mathf.CeilToInt((Single)maximumChaingLength / 2f);
            }

            #region Chained targets selection

            // Sort all enemies depending on distance to decide with ennemies to strike in the chain
            this.workingPawnsWithDistance.Clear();
            // Distances are taken on the flattened striker position against each enemy's current
            // destination, so moving enemies are measured where they will stand.
            Vector3 strikerPosition = PawnHelper.Flatten(striker.Transform.position);
            Boolean ignoreDistanceValidation = true;
            for (Int32 i = 0; i < enemiesAvailableForChain; i++)
            {
                PresentationPawn enemy = availableEnemies[i];
                Vector3 enemyDestination = enemy.GetCurrentDestinationPoint(false);
                // The fight distance is subtracted, so a value of 0 or less means the enemy is
                // already within striking reach.
                Single distance = (Vector3.Distance(strikerPosition, enemyDestination) - this.GetFightDistance(striker, enemy, false, false));
                this.workingPawnsWithDistance.Add(new PawnWithDistance(enemy, distance));
            }
            AllocFreeSorter.Sort<PawnWithDistance>(this.workingPawnsWithDistance, PawnHelper.ComparePawnsWithDistanceDelegate);

            Boolean lastRLUDSCanStillTriggerSFX = defensePawnIntactCount > 0 && (pawnPerDamage > 1 || maximumChaingLength == enemiesAvailableForChain);
            // The chain length is bounded by both the candidates and the computed maximum.
            Int32 chainActionCount = Math.Min(enemiesAvailableForChain, maximumChaingLength);

            // Chain animation speed computation
            Single leaderSpeed = -1f;
            // Travel time per target; it stays 0 for targets already within reach, so no charge
            // event is created for them.
            Single[] tActions = new Single[chainActionCount];
            for (Int32 i = 0; i < chainActionCount; i++)
            {
                PawnWithDistance pawnWithDistance = this.workingPawnsWithDistance[i];
                PresentationPawn enemy = pawnWithDistance.Pawn;
                Single distance = pawnWithDistance.Distance;
                if (distance > 0f)
                {
                    if (leaderSpeed == -1f)
                    {
                        // A single speed, taken from the first target that needs movement as its
                        // unit's base speed times the Air movement multiplier, times every charge.
                        // For example, 3 units at 1.5 per second take 2 s.
                        leaderSpeed = enemy.PresentationUnit.UnitDefinition.BaseMovementSpeed * enemy.PresentationUnit.UnitDefinition.MovementSpeedMultiplierPerType[(Int32)UnitMovementType.Air];
                    }
                    tActions[i] = distance / leaderSpeed;
                }
            }

            Boolean isRoleAttacker = strikerUnitRole == ChoreographyRoleType.Attacker;
            AnimationFightAction[] animationFightActions = new AnimationFightAction[chainActionCount];
            PawnWithExtra[] pawnWithExtras = new PawnWithExtra[chainActionCount];
            Single multiKillDistance = this.GetMultiKillDistance(striker, maximumChaingLength);

            for (Int32 i = 0; i < chainActionCount; i++)
            {
                PresentationPawn enemyToChain = workingPawnsWithDistance[i].Pawn;
                Boolean isLastAction = i == chainActionCount - 1;
                Boolean strikerCanStillTriggerSFX = lastRLUDSCanStillTriggerSFX && isLastAction;
                // Recomputed each pass because the maximum shrinks as kills are spent; once it
                // reaches 0, later targets are hit without dying.
                Boolean canEnemyTrigger = maximumChaingLength > 0;

                PresentationPawn[] extraPawns = null;
                AnimationFightAction previousAction;
                if (i == 0)
                {
                    previousAction = AnimationFightAction.Unset;
                }
                else
                {
                    previousAction = animationFightActions[i - 1];
                }

                AnimationFightAction animationFightAction;
                if (isRoleAttacker)
                {
                    // The striker takes the attacker slot here and the victim the defender slot;
                    // the death flags are swapped between the two calls so the victim is always
                    // the side that can die.
                    animationFightAction = this.ComputeFightAnimation(striker, enemyToChain, true, strikerCanStillTriggerSFX, canEnemyTrigger, false, ref previousAction, RLUDSFlag.None);
                }
                else
                {
                    animationFightAction = this.ComputeFightAnimation(enemyToChain, striker, true, canEnemyTrigger, strikerCanStillTriggerSFX, false, ref previousAction, RLUDSFlag.None);
                }
                animationFightActions[i] = animationFightAction;

                // A target leaves the pool as soon as it is chained, so it cannot also be picked
                // as an extra victim.
                availableEnemies.Remove(enemyToChain);

                // Only the last action, when allowed to trigger the finishing effect, consumes an
                // intact defence pawn and one pawn per damage.
                if (strikerCanStillTriggerSFX)
                {
                    defensePawnIntactCount--;
                    pawnPerDamage--;
                }

                if (canEnemyTrigger)
                {
                    pawnsToKillCount--;
                    maximumChaingLength--;
                    pawnsToKillExtraCount--;

                    // On first pass, Chain AOE kill
                    if (ignoreDistanceValidation && maximumChaingLength > 0)
                    {
                        Single distanceToTarget = this.workingPawnsWithDistance[i].Distance;

                        // use position of enemy
                        Vector3 targetPosition = enemyToChain.GetCurrentDestinationPoint(false);
                        // Beyond the minimum movement distance, the area centre is moved to fight
                        // distance from the striker along the line to the target, so the splash is
                        // measured where the hit lands.
                        if (distanceToTarget > this.MinDistanceForMovement)
                        {
                            Vector3 toTarget = targetPosition - strikerPosition;
                            targetPosition = strikerPosition + toTarget.normalized * this.GetFightDistance(striker, enemyToChain, false, false);
                        }

                        // Compute the pawns that may be killed extra by the striker
                        PawnHelper.ComputeAndOrderPawnsInRange(targetPosition, availableEnemies, ref this.workingExtraPawnsWithDistance, multiKillDistance, maximumChaingLength);
                        Int32 workingExtraPawnsWithDistanceCount = this.workingExtraPawnsWithDistance.Count;

                        // If last enemy re-check to keep it alive
                        if (lastRLUDSCanStillTriggerSFX && pawnsToKillExtraCount == workingExtraPawnsWithDistanceCount)
                        {
                            // When the last action still owns the finishing effect and the extras
                            // would use up every remaining kill, one extra is dropped so a victim
                            // is left for it.
                            workingExtraPawnsWithDistanceCount--;
                        }

                        // Remove the extra pawns from the pool
                        if (workingExtraPawnsWithDistanceCount > 0)
                        {
                            // Each extra victim dies in the area hit instead of getting its own
                            // action, so it shortens the chain by one. Removing it from
                            // workingPawnsWithDistance keeps it from being chosen at a later
                            // index.
                            extraPawns = new PresentationPawn[workingExtraPawnsWithDistanceCount];
                            for (Int32 j = 0; j < workingExtraPawnsWithDistanceCount; j++)
                            {
                                PresentationPawn extraPawnToAnimate = this.workingExtraPawnsWithDistance[j].Pawn;
                                extraPawns[j] = extraPawnToAnimate;
                                availableEnemies.Remove(extraPawnToAnimate);
                                PawnHelper.RemoveFromPawnsWithDistance(extraPawnToAnimate, ref this.workingPawnsWithDistance);
                                pawnsToKillCount--;
                                maximumChaingLength--;
                                pawnsToKillExtraCount--;
                                chainActionCount--;
                            }
                        }
                    }
                }

                pawnWithExtras[i] = new PawnWithExtra(enemyToChain, extraPawns);
            }

            // Action done, update the original fight sequence
            fightData.SetData(striker, strikerUnitRole, pawnsToKillCount, pawnsToKillExtraCount, defensePawnIntactCount, pawnPerDamage);

            // Add all chained info
            Single minStartTime = 0f;
            // minStartTime accumulates each action's total time and so becomes the end of the
            // chain; maxEndTime is set to the chain start on the first pass.
            Single maxEndTime = 0f;
            Boolean goThroughIdle = true;
            List<ChainRLUDSEvent> eventList = new List<ChainRLUDSEvent>(enemiesAvailableForChain + 2);
            for (Int32 i = 0; i < chainActionCount; i++)
            {
                ref PawnWithExtra pair = ref pawnWithExtras[i];
                PresentationPawn enemyToChain = pair.Pawn;
                PresentationPawn[] pawnArray = pair.ExtraPawns;
                Boolean isLastAction = i == chainActionCount - 1;
                enemyToChain.IsLockedByChoreography = true;
                // Each chained and extra victim gets the idle-alt timer multiplier, and is locked
                // so no other choreography claims it mid-chain.
                enemyToChain.IdleAltFSM.SetTimerMultiplier(this.RLUDSChainMultiplier);
                if (pawnArray != null)
                {
                    Int32 length = pawnArray.Length;
                    for (Int32 k = 0; k < length; k++)
                    {
                        PresentationPawn pawnExtra = pawnArray[k];
                        pawnExtra.IsLockedByChoreography = true;
                        pawnExtra.IdleAltFSM.SetTimerMultiplier(this.RLUDSChainMultiplier);
                    }
                }
                Single tAction = tActions[i];
                ref AnimationFightAction animationFightAction = ref animationFightActions[i];
                // The next action is needed because its attack type decides which transition
                // closes the current one.
                AnimationFightAction nextAction = isLastAction ? AnimationFightAction.Unset : animationFightActions[i + 1];

                // only compute the duration
                Single startTime = 0f;
                // The start of this action is where all previous actions ended.
                Single previousMaxEnd = minStartTime;
                if (i == 0)
                {
                    maxEndTime = minStartTime;
                }
                Single totalTime;
                PresentationChoreographyController.ComputeAnimationFightActionDuration(striker, ref animationFightAction, ref nextAction, goThroughIdle, out startTime, out totalTime);
                minStartTime += totalTime;
                // The next action goes through idle unless it repeats this type or moves to type +
                // 1; for example, type 2 followed by 3 skips idle, while 2 followed by 0 does not.
                goThroughIdle = animationFightAction.AttackType != nextAction.AttackType && nextAction.AttackType != animationFightAction.AttackType + 1;

                // Movement events (the same for each enemies, just start where the movement needs to be)
                if (tAction > 0f)
                {
                    // The charge begins tAction before the hit frame, so the striker arrives as
                    // the hit plays. With earlier actions totalling 1.2 s, a start segment of 0.6
                    // s and a 0.5 s run, it starts at 1.3 s and arrives at 1.8 s.
                    Single movementStartTime = previousMaxEnd - tAction + startTime;
                    ChainRLUDSEvent_ChargeMovement charge = new ChainRLUDSEvent_ChargeMovement(enemyToChain, movementStartTime, tAction, striker);
                    eventList.Add(charge);
                }
            }

            #endregion

            // UpdateChainRLUDS
            PresentationPawn firstEnemyToChain = pawnWithExtras[0].Pawn;
            // The pair keeps the attacker and defender slots the right way round for the striker's
            // role; it is locked so other pairings leave it alone.
            PawnPair fightPair = isRoleAttacker ? new PawnPair(striker, firstEnemyToChain, false, false) : new PawnPair(firstEnemyToChain, striker, false, false);
            fightPair.IsLockedByChoreography = true;
            ChainRLUDSEvent_RLUDS rLUDS = new ChainRLUDSEvent_RLUDS(striker, maxEndTime, minStartTime, pawnWithExtras, fightPair, animationFightActions, chainActionCount, strikerUnitRole, fightData);
            eventList.Add(rLUDS);

            // Sort all action by chronological order
            AllocFreeSorter.Sort<ChainRLUDSEvent>(eventList, ChainRLUDSEvent.CompareDelegate);

            // Create a single timeline for the chained actions
            ChainRLUDSTimeline timeline = new ChainRLUDSTimeline
            {
                Events = eventList,
                UnitAction = unitAction,
                GroupAction = groupAction,
                AvailablePawns = availablePawns
            };

            // Add the new action in the pawn list
            PawnActionUpdateChainRLUDSChoreography result = unitAction.CreatePawnAction<PawnActionUpdateChainRLUDSChoreography>(striker, ActionScope.None, false, true, groupAction);
            // The timeline is passed by ref into the parameters, and the new action runs on the
            // striker within the given group.
            result.SetPawnActionParameters(new PawnActionUpdateChainRLUDSChoreographyParameters(ref timeline));

            return result;
        }

        /// <summary>
        /// Splits one RLUDS action into startTime, the time until the hit, and totalTime, the whole
        /// action. Start is the idle-to-start transition when goThroughIdle plus the start state.
        /// Total adds the end state, then the end-to-start transition when the next action repeats
        /// the type, or the end-to-idle transition when it changes to a type other than +1. With
        /// durations 0.3, 0.5, 0.2, 0.4, 0.25 and a repeat, start is 0.8 s and total 1.4 s.
        /// </summary>
        private static void ComputeAnimationFightActionDuration(PresentationPawn striker, ref AnimationFightAction action, ref AnimationFightAction nextAction, Boolean goThroughIdle, out Single startTime, out Single totalTime)
        {
            // Durations come from the first sub-pawn's animator, and attackStateNameHash must have
            // been built by DoStart.
            PawnAnimator animator = striker.SubPawns[0].PawnAnimator;
            startTime = 0f;
            totalTime = 0f;

            Int32 attackType = action.AttackType;
            Int32 nameHashIndex = attackType * 5;
            if (goThroughIdle)
            {
                // <rlud>_Attack_<RLUDS>_Start
                Single attackToStart = animator.GetStateDuration(attackStateNameHash[nameHashIndex]);
                startTime += attackToStart;
                totalTime += attackToStart;
            }

            // Hit start time segment (ToStart is looped so we need to include the bloody thing)
            Single splashStartTime = animator.GetStateDuration(attackStateNameHash[nameHashIndex + 1]);
            startTime += splashStartTime;
            totalTime += splashStartTime;

            // Hit end time
            Single splashEndTime = animator.GetStateDuration(attackStateNameHash[nameHashIndex + 3]);
            totalTime += splashEndTime;

            // With no next action, or a next type of attackType + 1, nothing is added after the
            // end state.
            if (nextAction.IsInitialized())
            {
                // Same attack
                if (nextAction.AttackType == attackType)
                {
                    // Int attack to end (loop), is now added
                    Single attackStartToAttackEnd = animator.GetStateDuration(attackStateNameHash[nameHashIndex + 2]);
                    totalTime += attackStartToAttackEnd;
                }
                // change type of attack
                else if (nextAction.AttackType != attackType + 1)
                {
                    Single attackEndToStart = animator.GetStateDuration(attackStateNameHash[nameHashIndex + 4]);
                    totalTime += attackEndToStart;
                }
            }
        }
        #endregion

        #region AnimationHash
        /// <summary>
        /// Hashes are stored row by row: variation i, state j lands at i * 5 + j, so Left (1) with
        /// the end state (3) gives index 8, the hash of CL_F_Attack_Left_End.
        /// </summary>
        private static void GenerateAttackStateName()
        {
            PresentationChoreographyController.attackStateNameHash = new Int32[25];
            for (Int32 i = 0; i < 5; i++)
            {
                String directionName = PresentationChoreographyController.RLUDSNames[i];
                for (Int32 j = 0; j < 5; j++)
                {
                    String name = String.Format(PresentationChoreographyController.RLUDSStateNames[j], directionName);
                    Int32 stateIndex = i * 5 + j;
                    PresentationChoreographyController.attackStateNameHash[stateIndex] = Animator.StringToHash(name);
                }
            }

            // The prepared-state loop runs five times, matching the length of PreparedStateNames.
            PresentationChoreographyController.preparedAttackStateNameHash = new Int32[PresentationChoreographyController.PreparedStateNames.Length];
            for (Int32 i = 0; i < 5; i++)
            {
                String name = PresentationChoreographyController.PreparedStateNames[i];
                PresentationChoreographyController.preparedAttackStateNameHash[i] = Animator.StringToHash(name);
            }
        }
        #endregion

        /// <summary>
        /// Copies each pawn definition's CanUsePreparedAttack from its animator override
        /// controller. A definition with a null controller GUID is marked as able. The static flag
        /// limits this to the first call.
        /// </summary>
        private static void UpdatePawnDefinition()
        {
            if (PresentationChoreographyController.isCanUsePreparedAttackInitialized)
            {
                return;
            }

            PresentationPawnDefinition[] pawnDefinitions = Databases.GetDatabase<PresentationPawnDefinition>(false).GetValues();
            AnimationManager animationManager = AnimationManager.Instance;
            for (Int32 i = 0; i < pawnDefinitions.Length; i++)
            {
                PresentationPawnDefinition presentationPawnDefinition = pawnDefinitions[i];
                Cyrotor.Framework.Guid guid = presentationPawnDefinition.AnimatorOverrideController.Guid;
                if (!guid.IsNull)
                {
                    OverrideController animatorOverrideController = animationManager.GetAnimatorOverrideController(Cyrotor.Framework.Guid.Null, guid);
                    presentationPawnDefinition.CanUsePreparedAttack = animatorOverrideController.CanUsePreparedAttack;
                }
                else
                {
                    presentationPawnDefinition.CanUsePreparedAttack = true;
                }
            }

            PresentationChoreographyController.isCanUsePreparedAttackInitialized = true;
        }

        #region RLUDS animation
        /// <summary>
        /// Entry point for melee pair fights: the sequence's death and retaliation flags are
        /// forwarded and no RLUDS type is forbidden.
        /// </summary>
        public AnimationFightAction ComputeFightAnimation(PresentationPawn attackerPawn, PresentationPawn defenderPawn, Boolean isLastAction, ref PawnMeleeFightSequence fightSequence, AnimationFightAction previousAction)
        {
            return this.ComputeFightAnimation(attackerPawn, defenderPawn, isLastAction, fightSequence.AttackerDies, fightSequence.DefenderDies, fightSequence.DefenderDoesNotRetaliate, ref previousAction, Cyrotor.Mercury.Data.World.RLUDSFlag.None);
        }

        /// <summary>
        /// Decides who lands the blow. A dying attacker makes the defender strike, a dying defender
        /// makes the attacker strike, and both dying makes both strike. No retaliation forces the
        /// attacker alone. If nobody is chosen yet, a ranged defender makes the attacker strike,
        /// otherwise the attacker's Random flips a coin.
        /// </summary>
        private static void ComputeStrikers(PresentationPawn attackerPawn, PresentationPawn defenderPawn, Boolean attackerDies, Boolean defenderDies, Boolean defenderDoesNotRetaliate, out Boolean attackerIsStriker, out Boolean defenderIsStriker)
        {
            attackerIsStriker = false;
            defenderIsStriker = false;
            if (attackerDies)
            {
                defenderIsStriker = true;
            }
            if (defenderDies)
            {
                attackerIsStriker = true;
            }
            if (defenderDoesNotRetaliate)
            {
                attackerIsStriker = true;
                defenderIsStriker = false;
            }
            if (!attackerIsStriker && !defenderIsStriker)
            {
                attackerIsStriker = (defenderPawn.IsRangedPawn || attackerPawn.Random.Next(0, 2) == 0);
                defenderIsStriker = !attackerIsStriker;
            }
        }

        private AnimationFightAction ComputeFightAnimation(
            PresentationPawn attackerPawn,
            PresentationPawn defenderPawn,
            Boolean isLastAction,
            Boolean doesAttackerDie,
            Boolean doesDefenderDie,
            Boolean defenderDoesNotRetaliate,
            ref AnimationFightAction previousAction,
            RLUDSFlag forbiddenRLUDS = RLUDSFlag.None)
        {
            Boolean isAttackerStriker;
            Boolean isDefenderStriker;
            // Deaths only count on the last action, so earlier actions of a sequence choose their
            // striker by retaliation or by the coin flip.
            PresentationChoreographyController.ComputeStrikers(attackerPawn, defenderPawn, doesAttackerDie && isLastAction, doesDefenderDie && isLastAction, defenderDoesNotRetaliate, out isAttackerStriker, out isDefenderStriker);
            PresentationPawn strikerNow;
            PresentationPawn strikerTaken;
            // When both sides strike, the attacker is treated as the current striker.
            if (!isAttackerStriker && isDefenderStriker)
            {
                strikerNow = defenderPawn;
                strikerTaken = attackerPawn;
            }
            else
            {
                strikerNow = attackerPawn;
                strikerTaken = defenderPawn;
            }

            Int32 attackType = previousAction.AttackType;
            Int32 attackChoice = -1;

            Boolean isStrikerCavalry = strikerNow.IsCavalry;
            Boolean isReceiverCavalry = strikerTaken.IsCavalry;
            Boolean isCavalry = isStrikerCavalry || isReceiverCavalry;
            Boolean doBothDie = doesAttackerDie && doesDefenderDie;
            // Same posture means the previous action exists and had the same attacker-strikes
            // flag; restart and proceed are only offered then.
            Boolean samePosture = (previousAction.IsInitialized() && previousAction.IsAttackerStriker == isAttackerStriker);
            // One roll from the striker's Random feeds the restart, proceed and interrupt tests.
            Double randomValue = strikerNow.Random.NextDouble();

            if (isCavalry)
            {
                // In a cavalry fight the type comes from GetRLUDSAttackChoice, which maps the
                // matchup to a fixed RLUDS flag when the striker supports it.
                attackType = PresentationChoreographyController.GetRLUDSAttackChoice(strikerNow, strikerTaken);

                // If both die, try to choose an animation that both of them are capable of
                if (doBothDie && (strikerTaken.RLUDS & PawnHelper.IntToRLUDSFlag(attackType)) == RLUDSFlag.None)
                {
                    // When both die and the receiver cannot play that type, the answer is chosen
                    // from the receiver's side instead, with the receiver passed as striker, so
                    // the receiver gets an animation it can play.
                    attackChoice = PresentationChoreographyController.GetRLUDSAttackChoice(doBothDie ? strikerTaken : strikerNow, doBothDie ? strikerNow : strikerTaken);
                }
                else
                {
                    attackChoice = attackType;
                }
            }

            // The general picker also runs for cavalry when the striker lacks the chosen type's
            // flag.
            if (!isCavalry || (strikerNow.RLUDS & PawnHelper.IntToRLUDSFlag(attackType)) == RLUDSFlag.None)
            {
                Single proceedAttackChance = ProceedAttackChance;
                Single restartAttackChance = RestartAttackChance;
                // If it is a choreography chained attack, each action has a percentage chance to allow another chain attack
                if (strikerNow.IsLockedByChoreography)
                {
                    // Both chances grow by the same amount, so a chained striker is more likely to
                    // repeat or continue.
                    proceedAttackChance += ChainRLUDSAdditionalChance;
                    restartAttackChance += ChainRLUDSAdditionalChance;
                }

                // A pawn idling in formation under formation behaviour picks type 0 or 1 at
                // random.
                if (strikerNow.FormationAnimationInfo.MetaState == AnimationMetaState.InFormationIdle && strikerNow.ShouldUseFormationBehaviour())
                {
                    attackType = strikerNow.Random.Next(0, 2);
                    attackChoice = (Int32)RLUDSFlag.Up;
                }
                else if (samePosture && randomValue <= restartAttackChance)
                {
                    attackType = previousAction.AttackType;
                }
                else if (samePosture && attackType < ChoiceRandomRange.y && randomValue <= proceedAttackChance && (strikerNow.RLUDS & PawnHelper.IntToRLUDSFlag(attackType + 1)) != RLUDSFlag.None && (forbiddenRLUDS & PawnHelper.IntToRLUDSFlag(attackType + 1)) == RLUDSFlag.None)
                {
                    // With restart 0.2 and proceed 0.5, a roll of 0.1 repeats the type, 0.35
                    // advances it if the next flag is allowed, and 0.7 falls through to a fresh
                    // variation.
                    attackType++;
                }
                else
                {
                    // A fresh pick skips the forbidden flags.
                    attackType = (Int32)strikerNow.GetRLUDSVariationValue(forbiddenRLUDS);
                }

                // When both die, the receiver's own variation becomes the choice for the return
                // blow; otherwise the choice equals the striker's type.
                if (doBothDie)
                {
                    if (strikerTaken.FormationAnimationInfo.MetaState == AnimationMetaState.InFormationIdle && strikerTaken.ShouldUseFormationBehaviour())
                    {
                        attackChoice = strikerTaken.Random.Next(0, 2);
                    }
                    else
                    {
                        attackChoice = (Int32)strikerTaken.GetRLUDSVariationValue(forbiddenRLUDS);
                    }
                }
                else
                {
                    attackChoice = attackType;
                }
            }

            // A deadly last action plays the finishing effect and is never marked interruptible.
            Boolean sfx = isLastAction && (doesAttackerDie || doesDefenderDie);
            Boolean interrupCurrentAction = !sfx && randomValue <= InterruptChance;

            AnimationFightAction animationFightAction = new AnimationFightAction(isAttackerStriker, isDefenderStriker, attackType, attackChoice, interrupCurrentAction, doesAttackerDie, doesDefenderDie);
            return animationFightAction;
        }
        #endregion

        #region Fight sequences
        /// <summary>
        /// Clears rotation and protection on a defender after the fight. It rolls an idle-alt with
        /// FightIdleAltChance divided by the unit's pawn count, and optionally turns the pawn back
        /// toward its formation dummy; uponCompletion is handed to the protection change.
        /// </summary>
        public void ReturnDefenderPostFight(PresentationPawn pawn, PresentationUnit enemyUnit, Boolean doRotatePawn, PawnActionComplete uponCompletion = null)
        {
            pawn.StopRotation(PawnRotationType.None);
            pawn.SetProtectAnimation(ProtectAnimationType.None, true, uponCompletion);
            if (pawn.Random.NextDouble() <= Presentation.PresentationChoreographyController.FightIdleAltChance / pawn.PresentationUnit.Pawns.Count)
            {
                pawn.IdleAltFSM.ForceTriggerWithUnitDelay(-1);
            }
            if (doRotatePawn)
            {
                pawn.DoRotateToDummy(true, 30f, RotationAnimationPolicy.Unset, null);
            }
        }

        /// <summary>
        /// Registers a pair as fighting: it enters the material lookup list and the in-progress
        /// list, and deadly pairs are tracked separately, while a non-deadly attacker is recorded
        /// as a filler attacker. Both pawns get their choreography role and a melee fight type.
        /// </summary>
        public void InitPlayPawnFightSequence(ref PawnMeleeFightSequence pawnMeleeFightSequence)
        {
            PawnPair pair = pawnMeleeFightSequence.Pair;
            PresentationPawn attacker = pair.AttackerPawn;
            PresentationPawn defender = pair.DefenderPawn;
            PresentationUnitsFightData fightData = pawnMeleeFightSequence.FightData;
            this.battlingPairsForMaterials.Add(pawnMeleeFightSequence.Pair);
            fightData.FightsInProgress.Add(pair);
            if (pawnMeleeFightSequence.AttackerDies || pawnMeleeFightSequence.DefenderDies)
            {
                fightData.DeadlyFightsInProgress.Add(pair);
            }
            else
            {
                fightData.FillerAttackers.Add(attacker);
            }
            attacker.ChoreographyRole = ChoreographyRoleType.Attacker;
            defender.ChoreographyRole = ChoreographyRoleType.Defender;
            attacker.SetCurrentFightSequence(FightType.Melee);
            defender.SetCurrentFightSequence(FightType.Melee);
        }

        /// <summary>
        /// When a defender formation breaks, every pawn not fighting and not yet available is
        /// stopped and made available. One empty PawnPair is appended per added pawn, so the pair
        /// list grows with the pool. A unit without battle fight data is ignored.
        /// </summary>
        public void OnDefenderFormationBroken(PresentationUnit defenderUnit)
        {
            PresentationUnitsFightData fightData = ((defenderUnit != null ? defenderUnit.PresentationEntityHolder : null) as PresentationBattleUnit)?.FightData;
            if (fightData == null)
            {
                return;
            }
            Int32 previousAvailableCount = fightData.DefenderAvailablePawns.Count;
            Int32 count = defenderUnit.Pawns.Count;
            for (Int32 i = 0; i < count; i++)
            {
                PresentationPawn pawn = defenderUnit.Pawns[i];
                if (!pawn.IsFighting && !fightData.DefenderAvailablePawns.Contains(pawn))
                {
                    pawn.StopMovement();
                    fightData.DefenderAvailablePawns.Add(pawn);
                }
            }

            Int32 addedCount = fightData.DefenderAvailablePawns.Count - previousAvailableCount;
            for (Int32 i = 0; i < addedCount; i++)
            {
                fightData.PawnPairs.Add(new PawnPair(null, null, false, false));
            }
        }

        /// <summary>
        /// Ends a pair's fight. The pair leaves the material and in-progress lists and is then
        /// cleared; a deadly pair is re-added to the material list as a new PawnPair of the same
        /// pawns, because the old object no longer names them. An expected death that has not
        /// happened is logged.
        /// </summary>
        public void PawnsMeleePostFightSequencesPairCleanUp(ref PawnMeleeFightSequence pawnMeleeFightSequence, PresentationPawn attacker, PresentationPawn defender)
        {
            PawnPair pair = pawnMeleeFightSequence.Pair;
            this.battlingPairsForMaterials.Remove(pair);
            if (pawnMeleeFightSequence.AttackerDies || pawnMeleeFightSequence.DefenderDies)
            {
                this.battlingPairsForMaterials.Add(new PawnPair(attacker, defender, false, false));
            }
            pawnMeleeFightSequence.FightData.FightsInProgress.Remove(pair);
            pawnMeleeFightSequence.FightData.DeadlyFightsInProgress.Remove(pair);
            pair.Clear();
            if (attacker != null && pawnMeleeFightSequence.AttackerDies && !attacker.IsDead)
            {
                Diagnostics.LogError("Attacker {0} should have died", attacker);
            }
            if (defender != null && pawnMeleeFightSequence.DefenderDies && !defender.IsDead)
            {
                Diagnostics.LogError("Defender {0} should have died", defender);
            }
        }

        /// <summary>
        /// False when either unit or its pawns are missing or empty. True while any kills remain.
        /// Otherwise true only while a non-cavalry attacker facing a non-ranged defender still has
        /// moving pawns and its return has not started.
        /// </summary>
        public Boolean ShouldChoreographyContinue(PresentationUnitsFightData fightData, PresentationUnit attackerUnit, PresentationUnit defenderUnit, Boolean attackerIsCavalry = false)
        {
            if (attackerUnit == null || defenderUnit == null || attackerUnit.Pawns == null || defenderUnit.Pawns == null || attackerUnit.Pawns.Count == 0 || defenderUnit.Pawns.Count == 0)
            {
                return false;
            }
            if (fightData.AttackersToKillRemaining > 0 || fightData.DefendersToKillRemaining > 0)
            {
                return true;
            }
            if (!fightData.HasAttackerReturnStarted && !attackerIsCavalry && !defenderUnit.PresentationEntityHolder.IsRangedUnit() && attackerUnit.IsAnyPawnMoving(true))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A charge is refused if the attacker is already charging or has no Charge capability.
        /// Otherwise the gap must reach the charge fight distance plus MinDistanceForCharge; with
        /// ChargeFightDistance 1, half radii 0.5 and 0.5 and a margin of 2, that takes 4 units.
        /// </summary>
        public static Boolean CanStartNewAttackerCharge(PresentationPawn attacker, PresentationPawn defender, Boolean attackerDies, Boolean useDestinationPosition)
        {
            if (attacker.IsCharging)
            {
                return false;
            }
            if ((attacker.AnimationCapabilitiesAny & PawnAnimationCapability.Charge) != PawnAnimationCapability.Charge)
            {
                return false;
            }
            // Destination positions let the check use where both pawns will stand after their
            // current moves.
            Vector3 attackerPosition = useDestinationPosition ? attacker.GetCurrentDestinationPoint(false) : attacker.Transform.position;
            Vector3 defenderPosition = useDestinationPosition ? defender.GetCurrentDestinationPoint(false) : defender.Transform.position;
            Single distance = Vector3.Distance(attackerPosition, defenderPosition);
            Single fightDistance = Presentation.PresentationChoreographyController.GetFightDistance(attacker, defender, true, true);
            return distance >= fightDistance;
        }

        /// <summary>
        /// Maps a matchup to a preferred RLUDS flag: a cavalry striker uses Down against a
        /// melee-profile receiver and Stab against others, and an infantry striker uses Up against
        /// cavalry. If no flag applies or the striker cannot play it, the striker's random RLUDS
        /// variation is returned instead.
        /// </summary>
        public static Int32 GetRLUDSAttackChoice(PresentationPawn striker, PresentationPawn receiver)
        {
            Boolean isStrikerCavalry = striker.IsCavalry;
            Boolean isReceiverCavalry = receiver.IsCavalry;
            Boolean isReceiverMelee = receiver.MainSubPawn.PresentationPawnDefinition.AnimationCapabilityProfile == PawnAnimationCapabilityProfileType.Melee;
            RLUDSFlag rludsFlag = RLUDSFlag.None;
            if (isStrikerCavalry)
            {
                if (isReceiverMelee)
                {
                    rludsFlag = RLUDSFlag.Down;
                }
                else
                {
                    rludsFlag = RLUDSFlag.Stab;
                }
            }
            else if (isReceiverCavalry)
            {
                rludsFlag = RLUDSFlag.Up;
            }

            if (rludsFlag == RLUDSFlag.None || (striker.RLUDS & rludsFlag) == RLUDSFlag.None)
            {
                return (Int32)striker.GetVariationValue(PawnAnimationVariationType.RLUDS);
            }
            return PawnHelper.RLUDSFlagToInt(rludsFlag);
        }

        /// <summary>
        /// Queues the sequence and tries to start waiting sequences at once, so one whose units are
        /// loaded and whose battle order is past its delay starts in this same call.
        /// </summary>
        public void DoPlayUnitFightSequence(ref FightSequence fightSequence)
        {
            this.fightSequences.Add(fightSequence);
            this.UpdateFightSequencesWaitingToStart();
        }

        /// <summary>
        /// Kills enemies near a point on behalf of a striker that is not locked by a chain; chains
        /// handle their own victims. Candidates within the multi-kill radius are sorted by distance
        /// and the nearest ones die, up to the kills left or maximumKillCount. Each kill decrements
        /// the opposing side's counters.
        /// </summary>
        public void KillExtraPawnsNearby(Vector3 targetPosition, PresentationPawn striker, PresentationUnitsFightData fightData, Boolean ignoreDistance = false, Int32 maximumKillCount = 0)
        {
            if (striker.IsLockedByChoreography)
            {
                return;
            }

            fightData.GetData(striker, striker.ChoreographyRole, out Int32 pawnsToKillCount, out List<PresentationPawn> availableEnemies, out Int32 pawnsToKillExtraCount,
                out Int32 defensePawnIntactCount, out List<PresentationPawn> availablePawns, out Int32 pawnPerDamage);
            // With intact defence pawns left and every remaining kill being an extra, one kill is
            // held back for the main blow.
            if (defensePawnIntactCount > 0 && pawnsToKillExtraCount == pawnsToKillCount)
            {
                pawnsToKillCount--;
            }
            if (pawnsToKillCount <= 0)
            {
                return;
            }

            Single multiKillDistance = 0f;
            if (!ignoreDistance)
            {
                // The radius takes kills per damage rounded plus one as its pawn count; for
                // example, 6 kills at 2 per damage gives 4, which is below the 5 that adds the
                // unbalanced bonus.
                multiKillDistance = this.GetMultiKillDistance(striker, Mathf.RoundToInt((Single)pawnsToKillCount / (Single)pawnPerDamage) + 1);
            }
            if (maximumKillCount > 0 && maximumKillCount < pawnsToKillCount)
            {
                pawnsToKillCount = maximumKillCount;
            }

            this.workingPawnsWithDistance.Clear();
            PawnHelper.Flatten(ref targetPosition);
            Int32 count = availableEnemies.Count;
            for (Int32 i = 0; i < count; i++)
            {
                PresentationPawn enemy = availableEnemies[i];
                if (enemy.IsLockedByChoreography)
                {
                    continue;
                }
                // With ignoreDistance every unlocked enemy qualifies at distance 0.
                if (ignoreDistance)
                {
                    this.workingPawnsWithDistance.Add(new PawnWithDistance(enemy, 0f));
                }
                else
                {
                    Single distance = Vector3.Distance(PawnHelper.Flatten(enemy.Transform.position), targetPosition);
                    if (distance <= multiKillDistance)
                    {
                        this.workingPawnsWithDistance.Add(new PawnWithDistance(enemy, distance));
                    }
                }
            }

            Boolean isStrikerAttacker = striker.ChoreographyRole == ChoreographyRoleType.Attacker;
            AllocFreeSorter.Sort<PawnWithDistance>(this.workingPawnsWithDistance, PawnHelper.ComparePawnsWithDistanceDelegate);
            pawnsToKillCount = Mathf.Min(pawnsToKillCount, this.workingPawnsWithDistance.Count);
            // After the ascending sort, the nearest pawnsToKillCount enemies die, the farthest of
            // them first.
            for (Int32 i = pawnsToKillCount - 1; i >= 0; i--)
            {
                PresentationPawn victim = this.workingPawnsWithDistance[i].Pawn;
                this.KillPawn(victim, striker, true, -1);
                availableEnemies.Remove(victim);
                if (isStrikerAttacker)
                {
                    fightData.DefendersToKillRemaining--;
                    fightData.DefendersAliveCount--;
                }
                else
                {
                    fightData.AttackersToKillRemaining--;
                    fightData.AttackersAliveCount--;
                }
            }
        }

        /// <summary>
        /// Prepares and starts one sequence. It unlocks both units' battle info, sets roles and
        /// targets, and clamps kill counts that exceed the pawn counts with an error. It then
        /// raises the start event, adds the charge wait for melee and cavalry fights against a
        /// defender, builds the actions for the unit's choreography type and starts the container.
        /// </summary>
        private void OnFightSequenceReadyToStart(ref FightSequence fightSequence)
        {
            if (PresentationChoreographyAction.VerboseLog)
            {
                Diagnostics.Log(String.Format("[PresentationChoreography] OnFightSequenceReadyToStart for attacker {0} defender {1} BattleOrderIndex {2}.", fightSequence.AttackerGUID, fightSequence.DefenderBattleUnit?.SimulationEntityGuid, fightSequence.BattleOrderIndex));
            }

            PresentationBattleUnit attackerBattleUnit = fightSequence.AttackerBattleUnit;
            attackerBattleUnit.UnlockBatteUnitInfo(fightSequence.BattleOrderIndex);
            PresentationUnit attackerUnit = attackerBattleUnit.PresentationUnit;
            // Only a non-ranged attacker with a defender waits for the charge to begin and makes
            // the defender brace first.
            Boolean waitForCharge = !attackerBattleUnit.IsRangedUnit() && fightSequence.DefenderBattleUnit != null;
            attackerBattleUnit.ChoreographyRole = ChoreographyRoleType.Attacker;
            attackerBattleUnit.TargetUnit = fightSequence.DefenderBattleUnit;
            if (fightSequence.AttackerPawnsToKill > attackerUnit.Pawns.Count)
            {
                Diagnostics.LogError("Cannot kill {0} pawns of {1} as it has only {2}", fightSequence.AttackerPawnsToKill, attackerBattleUnit.ToString(), attackerUnit.Pawns.Count);
                fightSequence.AttackerPawnsToKill = attackerUnit.Pawns.Count;
            }

            PresentationBattleUnit defenderBattleUnit = fightSequence.DefenderBattleUnit;
            if (defenderBattleUnit != null)
            {
                defenderBattleUnit.UnlockBatteUnitInfo(fightSequence.BattleOrderIndex);
                PresentationUnit defenderUnit = defenderBattleUnit.PresentationUnit;
                defenderBattleUnit.ChoreographyRole = ChoreographyRoleType.Defender;
                defenderBattleUnit.TargetedByUnit = attackerBattleUnit;
                if (fightSequence.DefenderPawnsToKill > defenderUnit.Pawns.Count)
                {
                    Diagnostics.LogError("Cannot kill {0} pawns of {1} as it has only {2}", fightSequence.DefenderPawnsToKill, defenderBattleUnit.ToString(), defenderUnit.Pawns.Count);
                    fightSequence.DefenderPawnsToKill = defenderUnit.Pawns.Count;
                }
            }

            this.UnitFightSequenceExecution?.Invoke(attackerBattleUnit, defenderBattleUnit, true);

            if (waitForCharge)
            {
                this.CreateAction<UnitActionWaitMoveStart>(ref fightSequence, ActionScope.Attacker, true);
                this.CreateAction<UnitActionPrepareToBeCharged>(ref fightSequence, ActionScope.Defender, true);
            }

            switch (attackerUnit.PresentationUnitDefinition.ChoreographyOverride)
            {
                case PresentationUnitChoreographyType.None:
                    // Without an override, a target district wins, then a ranged attacker, then
                    // cavalry, with melee as the fallback.
                    if (fightSequence.TargetDistrictPosition != WorldPosition.Invalid)
                    {
                        this.CreateActionsForDistrictFightSequence(ref fightSequence);
                    }
                    else if (fightSequence.AttackerBattleUnit.IsRangedUnit())
                    {
                        this.CreateActionsForRangedFightSequence(ref fightSequence);
                    }
                    else if (fightSequence.AttackerBattleUnit.IsCavalryUnit())
                    {
                        this.CreateActionsForCavalryFightSequence(ref fightSequence);
                    }
                    else
                    {
                        this.CreateActionsForMeleeFightSequence(ref fightSequence);
                    }
                    break;
                case PresentationUnitChoreographyType.Ranged:
                    this.CreateActionsForRangedFightSequence(ref fightSequence);
                    break;
                case PresentationUnitChoreographyType.Cavalry:
                    this.CreateActionsForCavalryFightSequence(ref fightSequence);
                    break;
                case PresentationUnitChoreographyType.Melee:
                    this.CreateActionsForMeleeFightSequence(ref fightSequence);
                    break;
            }

            this.StartChoreography(ref fightSequence);
        }

        /// <summary>
        /// Completion handler given to every container. It runs the sequence callback and tells
        /// both units the fight ended, then releases the fight data together with the queued
        /// sequence. The container is released deferred, which is required because this can run
        /// during UpdateActionContainers; the KeepPresentationChoreographies cheat keeps it for
        /// inspection.
        /// </summary>
        private void OnChoreographyActionsCompleted(FightSequence fightSequence)
        {
            if (PresentationChoreographyAction.VerboseLog)
            {
                Diagnostics.Log(String.Format("[PresentationChoreography] OnFightSequenceCompleted for attacker {0} defender {1} BattleOrderIndex {2}.", fightSequence.AttackerGUID, fightSequence.DefenderBattleUnit?.SimulationEntityGuid, fightSequence.BattleOrderIndex));
            }

            fightSequence.UponCompletion?.Invoke();
            PresentationBattleUnit attackerBattleUnit = fightSequence.AttackerBattleUnit;
            PresentationBattleUnit defenderBattleUnit = fightSequence.DefenderBattleUnit;
            attackerBattleUnit?.DoOnFightEnded(defenderBattleUnit, null);
            defenderBattleUnit?.DoOnFightEnded(attackerBattleUnit, null);
            this.ReleaseFight((SimulationEntityGUID)fightSequence.AttackerGUID);
            if (!BattleDebug.GetCheat(BattleCheatType.KeepPresentationChoreographies))
            {
                this.ReleasePresentationChoreography((SimulationEntityGUID)fightSequence.AttackerGUID, false);
            }
        }

        /// <summary>
        /// Builds melee actions: restrict both units to melee sub-pawns, wait for availability,
        /// face the enemy with a teleporting formation unless moving and attacking, then fight and
        /// post-fight. Surviving defenders of a fight where attackers also survive face the enemy
        /// while moving back to their dummies. If all attackers die instead, the defenders
        /// rebalance their formation; when every defender dies, nothing more is added.
        /// </summary>
        private void CreateActionsForMeleeFightSequence(ref FightSequence fightSequence)
        {
            PresentationUnit attackerUnit = fightSequence.AttackerBattleUnit.PresentationUnit;
            PresentationUnit defenderUnit = fightSequence.DefenderBattleUnit.PresentationUnit;
            Boolean allAttackersDie = fightSequence.AttackerPawnsToKill >= attackerUnit.Pawns.Count;
            Boolean allDefendersDie = fightSequence.DefenderPawnsToKill >= defenderUnit.Pawns.Count;
            UnitMovementType movementType = attackerUnit.PresentationEntityHolder.GetMovementType(ref attackerUnit.CurrentMovementPath);
            Boolean isMoveAndAttack = attackerUnit.IsMoveAndAttack && (movementType == UnitMovementType.Air || movementType == UnitMovementType.Land);
            if (PresentationChoreographyAction.VerboseLog)
            {
                Diagnostics.Log("[PresentationChoreography] Create choreography actions for Melee between {0}({1}) and {2}({3}) with a result of {4} and {5} kills.", attackerUnit, attackerUnit.Pawns.Count, defenderUnit, defenderUnit.Pawns.Count, fightSequence.AttackerPawnsToKill, fightSequence.DefenderPawnsToKill);
                // The destination here uses the last step of any non-empty path, for the log only.
                WorldPosition worldPosition = ((attackerUnit.CurrentMovementPath.StepCount > 0) ? new WorldPosition(attackerUnit.CurrentMovementPath.Steps[attackerUnit.CurrentMovementPath.StepCount - 1].TileIndex) : attackerUnit.WorldPosition);
                Diagnostics.Log("[PresentationChoreography] attacker worldPosition: {0}(->{1}) formationAngle: {2} / defender worldPosition: {3} formationAngle: {4}.", attackerUnit.WorldPosition, worldPosition, attackerUnit.FormationAngle, defenderUnit.WorldPosition, defenderUnit.FormationAngle);
            }

            fightSequence.AttackerBattleUnit.FilterFighterSubPawns(ChoreographyCompatibilityFlag.MeleeOnly);
            fightSequence.DefenderBattleUnit.FilterFighterSubPawns(ChoreographyCompatibilityFlag.MeleeOnly);
            this.CreateAction<UnitActionWaitForPawnsAvailability>(ref fightSequence, ActionScope.Both, true);

            if (!isMoveAndAttack)
            {
                FormationMoveBehaviour formationMoveBehaviour = FormationMoveBehaviour.Teleport;
                this.CreateAction<UnitActionFaceEnemy>(ref fightSequence, ActionScope.Attacker, true).SetUnitActionParameters(new UnitActionFaceEnemyParameters(formationMoveBehaviour, FaceEnemyBehaviourFlag.Rotate | FaceEnemyBehaviourFlag.DontUpdateMetaState, 1f, 5f));
                fightSequence.AttackerBattleUnit.DoCoordinatePawnsAttackMovement(null);
            }

            this.CreateAction<UnitActionMeleeFightSequence>(ref fightSequence, ActionScope.Attacker, true);
            this.CreateAction<UnitActionMeleePostFightSequence>(ref fightSequence, ActionScope.Attacker, true);

            if (!allDefendersDie)
            {
                Boolean isDefenderCavalry = defenderUnit.PresentationEntityHolder.IsCavalryUnit();
                if (!allAttackersDie)
                {
                    this.CreateAction<UnitActionFaceEnemy>(ref fightSequence, ActionScope.Defender, true).SetUnitActionParameters(new UnitActionFaceEnemyParameters(FormationMoveBehaviour.MoveToDummyFormation, FaceEnemyBehaviourFlag.Rotate | FaceEnemyBehaviourFlag.IsGettingMeleeAttacked, 1f, 5f));
                    return;
                }
                this.CreateAction<UnitActionBalanceFormation>(ref fightSequence, ActionScope.Defender, true).SetUnitActionParameters(new UnitActionBalanceFormationParameters(true, isDefenderCavalry, isDefenderCavalry));
            }
        }
        #endregion

        #region Release And  Update Methods
        /// <summary>
        /// Starts every waiting sequence whose battle delay timer has run out, whose attacker unit
        /// is loaded with pawns, whose defender is absent or loaded with pawns, and whose battle
        /// order in the report snapshot has left DelayBeforeAction. Others stay queued and are
        /// checked again next update.
        /// </summary>
        private void UpdateFightSequencesWaitingToStart()
        {
            Int32 count = this.fightSequences.Count;
            for (Int32 i = 0; i < count; i++)
            {
                FightSequence fightSequence = this.fightSequences[i];
                if (fightSequence.IsWaitingToStart)
                {
                    if (fightSequence.Battle.DelayActionForcedTimer <= 0f)
                    {
                        if (fightSequence.AttackerBattleUnit != null && fightSequence.AttackerBattleUnit.PresentationUnit != null && fightSequence.AttackerBattleUnit.PresentationUnit.IsLoaded && fightSequence.AttackerBattleUnit.PresentationUnit.Pawns.Count != 0 && (fightSequence.DefenderBattleUnit == null || (fightSequence.DefenderBattleUnit.PresentationUnit.IsLoaded && fightSequence.DefenderBattleUnit.PresentationUnit.Pawns.Count != 0)))
                        {
                            Int32 battleOrderIndex = fightSequence.BattleOrderIndex;
                            if (Snapshots.BattleReportSnapshot.PresentationData.BattleOrderInfo.Data[battleOrderIndex].BattleOrderStatus != Cyrotor.Mercury.Interop.BattleOrderStatus.DelayBeforeAction)
                            {
                                // The cleared flag is written back into the list before the start
                                // call, so later passes skip this entry even though the list keeps
                                // it.
                                fightSequence.SetIsWaitingToStart(false);
                                this.fightSequences[i] = fightSequence;
                                this.OnFightSequenceReadyToStart(ref fightSequence);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The serialized array must have even length, each even entry must parse as an Int32, and
        /// hashes must be unique; an odd length, bad text or duplicate makes Int32.Parse, the
        /// indexer or Dictionary.Add throw.
        /// </summary>
        public Dictionary<Int32, String> LoadAnimatorStatesNameByHash()
        {
            Int32 entryCount = this.AnimatorStatesNameByHash.Length;
            Dictionary<Int32, String> dictionary = new Dictionary<Int32, String>(entryCount / 2);
            for (Int32 i = 0; i < entryCount; i += 2)
            {
                Int32 hash = Int32.Parse(this.AnimatorStatesNameByHash[i]);
                String stateName = this.AnimatorStatesNameByHash[i + 1];
                dictionary.Add(hash, stateName);
            }

            return dictionary;
        }

        /// <summary>
        /// Debug drawing is on when any of four cheats is on. When the state differs, the hook is
        /// removed and re-added as needed; if enabling fails for lack of a service, debugOn stays
        /// false and it is retried every frame.
        /// </summary>
        protected void UpdateDebug()
        {
            Boolean isDebugCheatOn = BattleDebug.GetCheat(BattleCheatType.DebugFights) || BattleDebug.GetCheat(BattleCheatType.DebugPresentationFightSequences) || BattleDebug.GetCheat(BattleCheatType.DebugFormations) || BattleDebug.GetCheat(BattleCheatType.DebugPresentationUnitsSpeed);
            if (this.debugOn != isDebugCheatOn)
            {
                if (this.debugOn)
                {
                    this.DisableDebugChoreography();
                }
                if (isDebugCheatOn)
                {
                    this.EnableDebugChoreography();
                }
            }
        }

        /// <summary>
        /// Unregisters the pre-cull hook so a disabled controller is not called by the camera
        /// service.
        /// </summary>
        protected void OnDisable()
        {
            if (this.debugOn)
            {
                this.DisableDebugChoreography();
            }
        }

        /// <summary>
        /// Registers the pre-cull hook at order -100 only when both the camera service and the
        /// particle adder exist; only then does debugOn turn true.
        /// </summary>
        private void EnableDebugChoreography()
        {
            CameraGraphicService cameraService = RenderContextAccess.GetInstance<CameraGraphicService>(this.renderContextAccess);
            IFxManager fxManager = RenderContextAccess.GetInstance<IFxManager>(this.renderContextAccess);
            FxComponentVisualParticleAdder fxComponentVisualParticleAdder = null;
            if (fxManager != null)
            {
                fxComponentVisualParticleAdder = fxManager.GetFxComponent<FxComponentVisualParticleAdder>();
            }
            if (fxComponentVisualParticleAdder != null && cameraService != null)
            {
                cameraService.RegisterPreCullEvent(new EventContainer<Camera>.EventDelegate(this.CameraPreCullEvent), -100f, this);
                this.cameraGraphicService = cameraService;
                this.visualParticleAdder = fxComponentVisualParticleAdder;
                this.debugOn = true;
            }
        }

        private void DisableDebugChoreography()
        {
            if (this.cameraGraphicService != null)
            {
                this.cameraGraphicService.UnregisterPreCullEvent(new EventContainer<Camera>.EventDelegate(this.CameraPreCullEvent), this);
            }
            this.cameraGraphicService = null;
            this.visualParticleAdder = null;
            this.debugOn = false;
        }

        /// <summary>
        /// Runs before culling for each camera while debug is on, so the one-frame particles added
        /// here are rebuilt every frame.
        /// </summary>
        private void CameraPreCullEvent(Camera camera)
        {
            if (BattleDebug.GetCheat(BattleCheatType.DebugFormations))
            {
                this.DebugFormations();
            }
            if (BattleDebug.GetCheat(BattleCheatType.DebugPresentationUnitsSpeed))
            {
                this.DebugSpeeds();
            }
            foreach (var pair in this.presentationUnitsFightDatas)
            {
                PresentationUnitsFightData presentationUnitsFightData = pair.Value;
                this.DebugPresentationUnitsFightData(presentationUnitsFightData);
            }
        }

        private void DebugFormations()
        {
            if (Presentation.PresentationEntityFactoryController != null && Presentation.PresentationEntityFactoryController.PresentationArmyEntities != null)
            {
                for (Int32 i = Presentation.PresentationEntityFactoryController.PresentationArmyEntities.Length - 1; i >= 0; i--)
                {
                    PresentationArmy presentationArmy = Presentation.PresentationEntityFactoryController.PresentationArmyEntities[i];
                    if (presentationArmy != null)
                    {
                        this.DebugFormation(presentationArmy.PresentationUnit);
                    }
                }
            }
            if (Presentation.PresentationBattleReportController != null && Presentation.PresentationBattleReportController.Battles != null)
            {
                for (Int32 j = Presentation.PresentationBattleReportController.Battles.Count - 1; j >= 0; j--)
                {
                    PresentationBattle presentationBattle = Presentation.PresentationBattleReportController.Battles[j];
                    Int32 count = presentationBattle.AllUnits.Count;
                    for (Int32 k = count - 1; k >= 0; k--)
                    {
                        PresentationBattleUnit presentationBattleUnit = presentationBattle.AllUnits[k];
                        this.DebugFormation(presentationBattleUnit.PresentationUnit);
                    }
                }
            }
        }

        private void DebugFormation(PresentationUnit presentationUnit)
        {
            if (presentationUnit != null)
            {
                for (Int32 i = presentationUnit.Formation.DummyCount - 1; i >= 0; i--)
                {
                    Cyrotor.Mercury.Data.PresentationUnitFormationDummy presentationUnitFormationDummy = presentationUnit.Formation.Dummies[i];
                    // Colour encodes the slot: hue from (column + 1) * 0.2 and saturation from
                    // (row + 1) * 0.25, so column 0, row 0 gives hue 0.2 and saturation 0.25.
                    Color color = Color.HSVToRGB((Single)(presentationUnitFormationDummy.ColumnIndex + 1) * 0.2f, (Single)(presentationUnitFormationDummy.RowIndex + 1) * 0.25f, 1f);
                    this.CreateParticuleDebug(PresentationChoreographyController.ParticleDebugShape.CircleXY, color, 0.5f, presentationUnitFormationDummy.Transform.position, Vector3.up, Vector3.right);
                    this.CreateParticuleDebug(PresentationChoreographyController.ParticleDebugShape.Segment, color, 0.75f, presentationUnitFormationDummy.Transform.position + presentationUnitFormationDummy.Transform.forward * 0.375f, presentationUnitFormationDummy.Transform.forward, Vector3.up);
                }
                this.CreateParticuleDebug(PresentationChoreographyController.ParticleDebugShape.Segment, Color.green, 3f, presentationUnit.Formation.Transform.position + presentationUnit.Formation.Transform.forward * 1.5f, presentationUnit.Formation.Transform.forward, Vector3.up);
                // A red arrow, rotated 60 degrees per orientation step, is drawn only when the
                // orientation index differs from the formation's forward.
                if (presentationUnit.FormationOrientationIndex != 0)
                {
                    Vector3 orientationDirection = Quaternion.Euler(0f, 60f * (Single)presentationUnit.FormationOrientationIndex, 0f) * presentationUnit.Formation.Transform.forward;
                    this.CreateParticuleDebug(PresentationChoreographyController.ParticleDebugShape.Segment, Color.red, 3f, presentationUnit.Formation.Transform.position + orientationDirection * 1.5f, orientationDirection, Vector3.up);
                }
            }
        }

        private void DebugSpeeds()
        {
            if (Presentation.PresentationEntityFactoryController != null && Presentation.PresentationEntityFactoryController.PresentationArmyEntities != null)
            {
                for (Int32 i = Presentation.PresentationEntityFactoryController.PresentationArmyEntities.Length - 1; i >= 0; i--)
                {
                    PresentationArmy presentationArmy = Presentation.PresentationEntityFactoryController.PresentationArmyEntities[i];
                    if (presentationArmy != null)
                    {
                        this.DebugSpeed(presentationArmy.PresentationUnit);
                    }
                }
            }
            if (Presentation.PresentationBattleReportController != null && Presentation.PresentationBattleReportController.Battles != null)
            {
                for (Int32 j = Presentation.PresentationBattleReportController.Battles.Count - 1; j >= 0; j--)
                {
                    PresentationBattle presentationBattle = Presentation.PresentationBattleReportController.Battles[j];
                    Int32 count = presentationBattle.AllUnits.Count;
                    for (Int32 k = count - 1; k >= 0; k--)
                    {
                        PresentationBattleUnit presentationBattleUnit = presentationBattle.AllUnits[k];
                        this.DebugSpeed(presentationBattleUnit.PresentationUnit);
                    }
                }
            }
        }

        private void DebugSpeed(PresentationUnit unit)
        {
            if (unit != null)
            {
                Int32 count = unit.Pawns.Count;
                for (Int32 i = 0; i < count; i++)
                {
                    // White marks a main animator at normal speed; red marks any other speed.
                    Color color = ((unit.Pawns[i].MainSubPawn.PawnAnimator.Speed != 1f) ? Color.red : Color.white);
                    this.CreateParticuleDebug(PresentationChoreographyController.ParticleDebugShape.CircleXY, color, 0.5f, unit.Pawns[i].Transform.position, Vector3.up, Vector3.right);
                }
            }
        }

        /// <summary>
        /// Draws grey circles on every available pawn, then one colour per real pair indexed by its
        /// list position.
        /// </summary>
        private void DebugPresentationUnitsFightData(PresentationUnitsFightData presentationUnitsFightData)
        {
            if (BattleDebug.GetCheat(BattleCheatType.DebugFights))
            {
                for (Int32 i = 0; i < presentationUnitsFightData.AttackerAvailablePawns.Count; i++)
                {
                    PresentationPawn attackerPawn = presentationUnitsFightData.AttackerAvailablePawns[i];
                    this.DebugOneTransform(attackerPawn.Transform, PresentationChoreographyController.ParticleDebugShape.CircleXY, 0.3f, new Vector4(0.5f, 0.5f, 0.5f, 0.5f));
                }
                for (Int32 j = 0; j < presentationUnitsFightData.DefenderAvailablePawns.Count; j++)
                {
                    PresentationPawn defenderPawn = presentationUnitsFightData.DefenderAvailablePawns[j];
                    this.DebugOneTransform(defenderPawn.Transform, PresentationChoreographyController.ParticleDebugShape.CircleXY, 0.3f, new Vector4(0.5f, 0.5f, 0.5f, 0.5f));
                }
                Int32 count = presentationUnitsFightData.PawnPairs.Count;
                for (Int32 k = 0; k < count; k++)
                {
                    PawnPair pawnPair = presentationUnitsFightData.PawnPairs[k];
                    if (!pawnPair.IsFakePair)
                    {
                        this.DebugOnePawnPair(pawnPair, presentationUnitsFightData, PawnHelper.GetIndexColor(k));
                    }
                }
            }
        }

        /// <summary>
        /// A pawn due to die in its pair is drawn as a rectangle, others as circles. A segment
        /// joins two living pawns, and a midpoint marker shows the trajectory type: a half-circle
        /// turned 90 degrees for Side, a half-circle for Back, a small circle for FrontThrough, and
        /// none otherwise.
        /// </summary>
        private void DebugOnePawnPair(PawnPair pawnPair, PresentationUnitsFightData presentationUnitsFightData, Color color)
        {
            Boolean isAttackerAlive = pawnPair.AttackerPawn != null && !pawnPair.AttackerPawn.IsDead;
            Boolean isDefenderAlive = pawnPair.DefenderPawn != null && !pawnPair.DefenderPawn.IsDead;
            if (isAttackerAlive)
            {
                PresentationChoreographyController.ParticleDebugShape attackerShape = (((pawnPair.FatalitiesFlag & PawnPair.PawnPairFatalityFlag.Attacker) == PawnPair.PawnPairFatalityFlag.Attacker) ? PresentationChoreographyController.ParticleDebugShape.RectangleXY : PresentationChoreographyController.ParticleDebugShape.CircleXY);
                Single attackerMarkerSize = (attackerShape == PresentationChoreographyController.ParticleDebugShape.RectangleXY ? 0.5f : 0.25f);
                this.DebugOneTransform(pawnPair.AttackerPawn.Transform, attackerShape, attackerMarkerSize, color);
            }
            if (isDefenderAlive)
            {
                PresentationChoreographyController.ParticleDebugShape defenderShape = (((pawnPair.FatalitiesFlag & PawnPair.PawnPairFatalityFlag.Defender) == PawnPair.PawnPairFatalityFlag.Defender) ? PresentationChoreographyController.ParticleDebugShape.RectangleXY : PresentationChoreographyController.ParticleDebugShape.CircleXY);
                Single defenderMarkerSize = (defenderShape == PresentationChoreographyController.ParticleDebugShape.RectangleXY ? 0.5f : 0.25f);
                this.DebugOneTransform(pawnPair.DefenderPawn.Transform, defenderShape, defenderMarkerSize, color);
            }
            if (isAttackerAlive && isDefenderAlive)
            {
                this.DebugOneSegment(pawnPair.AttackerPawn.Transform.position, pawnPair.DefenderPawn.Transform.position, color);
                AttackTrajectoryInfo attackTrajectoryInfo = presentationUnitsFightData.GetAttackTrajectoryInfo(pawnPair);
                if (attackTrajectoryInfo.Pair != null)
                {
                    Vector3 markerDirection = (pawnPair.DefenderPawn.Transform.position - pawnPair.AttackerPawn.Transform.position).normalized;
                    Vector3 intermediatePosition = (pawnPair.AttackerPawn.Transform.position + pawnPair.DefenderPawn.Transform.position) * 0.5f;
                    PresentationChoreographyController.ParticleDebugShape shape = PresentationChoreographyController.ParticleDebugShape.None;
                    Single markerSize = 0f;
                    switch (attackTrajectoryInfo.Type)
                    {
                        case ChoreographyAttackTrajectory.Side:
                            shape = PresentationChoreographyController.ParticleDebugShape.HalfCircleXY;
                            markerDirection = Quaternion.Euler(0f, 90f, 0f) * markerDirection;
                            markerSize = 0.2f;
                            break;
                        case ChoreographyAttackTrajectory.Back:
                            shape = PresentationChoreographyController.ParticleDebugShape.HalfCircleXY;
                            markerSize = 0.2f;
                            break;
                        case ChoreographyAttackTrajectory.FrontThrough:
                            shape = PresentationChoreographyController.ParticleDebugShape.CircleXY;
                            markerSize = 0.1f;
                            break;
                    }
                    if (shape != PresentationChoreographyController.ParticleDebugShape.None)
                    {
                        this.CreateParticuleDebug(shape, color, markerSize, intermediatePosition, Vector3.up, markerDirection);
                    }
                }
            }
        }

        private void DebugOneTransform(Transform transform, PresentationChoreographyController.ParticleDebugShape shape, Single size, Vector4 color)
        {
            if (transform != null)
            {
                this.CreateParticuleDebug(shape, color, size, transform.position, transform.up, transform.forward);
            }
        }

        private void DebugOneSegment(Vector3 pos0, Vector3 pos1, Vector4 color)
        {
            Single magnitude = Vector3.Distance(pos0, pos1);
            Vector3 position = (pos0 + pos1) * 0.5f;
            // The direction is normalised by hand with the distance just computed, and the segment
            // size equals that distance.
            Vector3 xAxis = (pos1 - pos0) * (1f / magnitude);
            this.CreateParticuleDebug(PresentationChoreographyController.ParticleDebugShape.Segment, color, magnitude, position, xAxis, Vector3.up);
        }

        /// <summary>
        /// Writes one particle for the current frame only. TextureIndex is the shape's numeric
        /// value, so the enum values must match the debug texture slots. visualParticleAdder must
        /// be set, which holds only while debug drawing is on.
        /// </summary>
        private void CreateParticuleDebug(PresentationChoreographyController.ParticleDebugShape shape, Vector4 color, Single size, Vector3 position, Vector3 xAxis, Vector3 yAxis)
        {
            FxComponentVisualParticleAdder.ParticleGPUData particleGPUData = FxComponentVisualParticleAdder.ParticleGPUData.DefaultValue();
            particleGPUData.Color = color;
            particleGPUData.Flags = 0u;
            particleGPUData.MeshIndex = 0u;
            particleGPUData.Opacity = 1f;
            particleGPUData.Pos = position;
            particleGPUData.Size = Vector3.one * size;
            particleGPUData.TextureCameraLayerIndex = 0u;
            particleGPUData.TextureIndex = (UInt32)shape;
            particleGPUData.TextureLayerIndex = 0u;
            particleGPUData.XAxis = xAxis;
            particleGPUData.YAxis = yAxis;
            Int32 particleIndex = this.visualParticleAdder.ReserveIndexForOneFrame();
            this.visualParticleAdder.ParticleGPUDatas[particleIndex] = particleGPUData;
        }

        /// <summary>
        /// Like CreateParticuleDebug but reserved until ReleasePersistentParticleDebug is called
        /// with the returned index.
        /// </summary>
        private Int32 CreatePersistentParticleDebug(PresentationChoreographyController.ParticleDebugShape shape, Vector4 color, Single size, Vector3 position, Vector3 xAxis, Vector3 yAxis)
        {
            FxComponentVisualParticleAdder.ParticleGPUData particleGPUData = FxComponentVisualParticleAdder.ParticleGPUData.DefaultValue();
            particleGPUData.Color = color;
            particleGPUData.Flags = 0u;
            particleGPUData.MeshIndex = 0u;
            particleGPUData.Opacity = 1f;
            particleGPUData.Pos = position;
            particleGPUData.Size = Vector3.one * size;
            particleGPUData.TextureCameraLayerIndex = 0u;
            particleGPUData.TextureIndex = (UInt32)shape;
            particleGPUData.TextureLayerIndex = 0u;
            particleGPUData.XAxis = xAxis;
            particleGPUData.YAxis = yAxis;
            Int32 particleIndex = this.visualParticleAdder.ReserveIndex();
            this.visualParticleAdder.ParticleGPUDatas[particleIndex] = particleGPUData;
            return particleIndex;
        }

        private void ReleasePersistentParticleDebug(Int32 index)
        {
            this.visualParticleAdder.ReleaseIndex(index);
        }

        /// <summary>
        /// Releases each stored index from the end of the list so RemoveAt does not shift unvisited
        /// entries.
        /// </summary>
        private void ClearPersistentParticleDebug()
        {
            for (Int32 i = this.persistentParticleDebugIndex.Count - 1; i >= 0; i--)
            {
                Int32 index = this.persistentParticleDebugIndex[i];
                this.ReleasePersistentParticleDebug(index);
                this.persistentParticleDebugIndex.RemoveAt(i);
            }
        }

        /// <summary>
        /// The segment is centred half its length ahead of the transform, so it starts at the
        /// transform and points along its forward.
        /// </summary>
        private void DrawPersistentDirection(Transform direction, Color color, Single size)
        {
            Vector3 position = direction.position + direction.forward * size * 0.5f;
            Int32 particleIndex = this.CreatePersistentParticleDebug(PresentationChoreographyController.ParticleDebugShape.Segment, color, size, position, direction.forward, direction.up);
            this.persistentParticleDebugIndex.Add(particleIndex);
        }
        #endregion

        /// <summary>
        /// For an override controller, returns the override clip whose original or override name
        /// matches, skipping empty overrides and returning the first match. For a plain controller,
        /// returns the last clip with that name. Returns null when nothing matches; a new list is
        /// allocated on each override lookup.
        /// </summary>
        public static AnimationClip GetAnimationClipFromController(String clipName, RuntimeAnimatorController controller)
        {
            UnityEngine.AnimatorOverrideController animatorOverrideController = controller as UnityEngine.AnimatorOverrideController;
            if (animatorOverrideController != null)
            {
                List<KeyValuePair<AnimationClip, AnimationClip>> overrides = new List<KeyValuePair<AnimationClip, AnimationClip>>(animatorOverrideController.overridesCount);
                animatorOverrideController.GetOverrides(overrides);
                foreach (KeyValuePair<AnimationClip, AnimationClip> pair in overrides)
                {
                    if (pair.Value != null)
                    {
                        if (pair.Key.name == clipName || pair.Value.name == clipName)
                        {
                            return pair.Value;
                        }
                    }
                }
            }
            else
            {
                for (Int32 i = controller.animationClips.Length - 1; i >= 0; i--)
                {
                    if (controller.animationClips[i].name == clipName)
                    {
                        return controller.animationClips[i];
                    }
                }
            }

            return null;
        }

        // Some can be ranged for the targetting
        public static Boolean CanPawnOnlyMultiKillRanged(PresentationPawn pawn)
        {
            // True for the RangedWithDual and RangedWithMelee profiles, and for any definition
            // flagged ForceRangedMultiKill.
            if (pawn.Definition.AnimationCapabilityProfile == PawnAnimationCapabilityProfileType.RangedWithDual ||
                pawn.Definition.AnimationCapabilityProfile == PawnAnimationCapabilityProfileType.RangedWithMelee ||
                pawn.Definition.ForceRangedMultiKill)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Compares the enemies still to kill with the pawn's own side alive count against
        /// MultiKillSituationalThreshold; with no pawns alive on its side it returns false.
        /// </summary>
        public static Boolean ShouldPawnContextualyMultiKillRanged(Boolean isPawnAttacker, PresentationUnitsFightData fightData)
        {
            var countToKill = isPawnAttacker ? fightData.DefendersToKillRemaining : fightData.AttackersToKillRemaining;
            var allcount = isPawnAttacker ? fightData.AttackersAliveCount : fightData.DefendersAliveCount;
            if (allcount == 0)
            {
                return false;
            }
            var threshhold = Presentation.PresentationChoreographyController.MultiKillSituationalThreshold;
            return countToKill / allcount > threshhold;
        }

        /// <summary>
        /// Adds bonuses to MultiKillDistance: for pawns that avoid static facing rotation, for five
        /// or more kills, for chained strikers and for ranged defenders. For example, base 2 with a
        /// 0.5 rotation bonus and a 1 chain bonus gives 3.5.
        /// </summary>
        public Single GetMultiKillDistance(PresentationPawn striker, Int32 pawnsToKill)
        {
            var distance = MultiKillDistance;
            if (striker.AvoidPawnFacingStaticRotation)
            {
                distance += MultiKillNoRotationBonusDistance;
            }
            if (pawnsToKill >= 5)
            {
                distance += MultiKillVeryUnbalancedBonusDistance;
            }
            if (striker.IsLockedByChoreography)
            {
                distance += MultiKillChainRLUDSBonusDistance;
            }
            if (striker.IsRangedPawn && striker.ChoreographyRole == ChoreographyRoleType.Defender)
            {
                distance += MultiKillRangedDefenderBonusDistance;
            }
            return distance;
        }

        #region Choreography => Curve

        /// <summary>
        /// Replaces the curve with samples of a single Bezier curve that uses every input point as
        /// a control point, evaluated by repeated linear interpolation. It passes through the first
        /// and last points only. Three points with smoothness 3 give 8 intervals and 9 samples from
        /// t = 0 to t = 1; two points or fewer are left unchanged.
        /// </summary>
        public void SmoothCurve(List<Vector3> curve, Single curveSmoothness = -1f)
        {
            if (curve.Count <= 2)
            {
                return;
            }
            if (curveSmoothness < 1f)
            {
                curveSmoothness = this.curveSmoothness;
            }
            Int32 count = curve.Count;
            Int32 intervalCount = count * Mathf.RoundToInt(curveSmoothness) - 1;
            curve.Capacity = intervalCount;
            this.workingCurvedPoints.Clear();
            Single lerpFactor = 0f;
            for (Int32 i = 0; i < intervalCount + 1; i++)
            {
                // InverseLerp maps sample i to t = i / intervalCount, so the first sample is the
                // first point and the last is the last point.
                lerpFactor = Mathf.InverseLerp(0f, (Single)intervalCount, (Single)i);
                this.workingPoints.Clear();
                this.workingPoints.AddRange(curve);
                for (Int32 j = count - 1; j > 0; j--)
                {
                    for (Int32 k = 0; k < j; k++)
                    {
                        // Each pass replaces point k with the blend of points k and k+1; after
                        // count - 1 passes, slot 0 holds the curve point at t.
                        this.workingPoints[k] = (1f - lerpFactor) * this.workingPoints[k] + lerpFactor * this.workingPoints[k + 1];
                    }
                }
                this.workingCurvedPoints.Add(this.workingPoints[0]);
            }
            curve.Clear();
            curve.AddRange(this.workingCurvedPoints);
        }

        /// <summary>
        /// Densifies the curve with uniform Catmull-Rom segments that pass through the control
        /// points. A curve whose ends are within 0.1 units is treated as closed: the duplicate end
        /// is dropped and indices wrap. An open curve keeps its first two and last points verbatim
        /// and interpolates segments 1 to count - 3. For example, 7 open points at 5 steps give 2 +
        /// 4 × 5 + 1 = 23 points; fewer than 4 points are left unchanged.
        /// </summary>
        public void SmoothCurveCatmullRom(List<Vector3> curve, Int32 curveSmoothness = 5)
        {
            if (curve.Count < 4)
            {
                return;
            }
            Int32 pointCount = curve.Count;
            this.workingPoints.Clear();
            this.workingPoints.AddRange(curve);
            this.workingCurvedPoints.Clear();
            this.workingCurvedPoints.Add(curve[0]);
            Int32 firstSegment = 0;
            Int32 lastSegment = pointCount - 1;
            Boolean isClosed = Vector3.Distance(curve[0], curve[pointCount - 1]) < 0.1f;
            if (!isClosed)
            {
                firstSegment = 1;
                lastSegment = pointCount - 3;
                this.workingCurvedPoints.Add(curve[1]);
            }
            else
            {
                this.workingPoints.RemoveAt(lastSegment);
                pointCount = this.workingPoints.Count;
                lastSegment = pointCount - 1;
            }
            Int32 stepCount = curveSmoothness;
            Single stepSize = 1f / (Single)stepCount;
            for (Int32 i = firstSegment; i <= lastSegment; i++)
            {
                Vector3 p = this.workingPoints[this.ClampListPos(i - 1, pointCount)];
                Vector3 p2 = this.workingPoints[i];
                Vector3 p3 = this.workingPoints[this.ClampListPos(i + 1, pointCount)];
                Vector3 p4 = this.workingPoints[this.ClampListPos(i + 2, pointCount)];
                // Each segment adds stepCount - 1 interior points followed by its end point, so a
                // step count of 1 adds no new points.
                for (Int32 j = 1; j < stepCount; j++)
                {
                    Single t = (Single)j * stepSize;
                    Vector3 catmullRomPosition = this.GetCatmullRomPosition(t, p, p2, p3, p4);
                    this.workingCurvedPoints.Add(catmullRomPosition);
                }
                this.workingCurvedPoints.Add(p3);
            }
            if (!isClosed)
            {
                this.workingCurvedPoints.Add(curve[pointCount - 1]);
            }
            curve.Clear();
            curve.AddRange(this.workingCurvedPoints);
        }

        /// <summary>
        /// Wraps only the indices the smoothing loop can produce: any negative index becomes size -
        /// 1, size becomes 0, and size + 1 becomes 1. Other values pass through unchanged.
        /// </summary>
        private Int32 ClampListPos(Int32 pos, Int32 size)
        {
            if (pos < 0)
            {
                pos = size - 1;
            }
            if (pos > size)
            {
                pos = 1;
            }
            else if (pos > size - 1)
            {
                pos = 0;
            }
            return pos;
        }

        /// <summary>
        /// Uniform Catmull-Rom between p1 and p2, using p0 and p3 as neighbours: t = 0 returns p1
        /// and t = 1 returns p2.
        /// </summary>
        private Vector3 GetCatmullRomPosition(Single t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
        {
            Vector3 constantTerm = 2f * p1;
            Vector3 linearTerm = p2 - p0;
            Vector3 quadraticTerm = 2f * p0 - 5f * p1 + 4f * p2 - p3;
            Vector3 cubicTerm = -p0 + 3f * p1 - 3f * p2 + p3;
            return 0.5f * (constantTerm + linearTerm * t + quadraticTerm * t * t + cubicTerm * t * t * t);
        }

        #endregion

        #region Battlers for materials

        /// <summary>
        /// Pairs whose pawns are matched for impact material and audio lookups.
        /// InitPlayPawnFightSequence and the pair clean-up maintain it, and DoShutdown nulls it.
        /// </summary>
        private List<PawnPair> battlingPairsForMaterials = new List<PawnPair>();

        public void AddBattlingPairsForMaterials(PawnPair pair)
        {
            this.battlingPairsForMaterials.Add(pair);
        }

        public void RemoveBattlingPairsForMaterials(PawnPair pair)
        {
            this.battlingPairsForMaterials.Remove(pair);
        }

        /// <summary>
        /// Removes each pair whose non-null pawns all belong to one of the two units. A pair with
        /// one pawn from another unit is kept, and a pair with both pawns null is removed.
        /// </summary>
        public void CleanUpBattlingPairsForMaterials(PresentationUnit attackerUnit, PresentationUnit defenderUnit)
        {
            for (Int32 i = this.battlingPairsForMaterials.Count - 1; i >= 0; i--)
            {
                PawnPair pair = this.battlingPairsForMaterials[i];
                if (pair.AttackerPawn != null && pair.AttackerPawn.PresentationUnit != attackerUnit && pair.AttackerPawn.PresentationUnit != defenderUnit)
                {
                    continue;
                }

                if (pair.DefenderPawn != null && pair.DefenderPawn.PresentationUnit != attackerUnit && pair.DefenderPawn.PresentationUnit != defenderUnit)
                {
                    continue;
                }

                this.battlingPairsForMaterials.RemoveAt(i);
            }
        }

        /// <summary>
        /// Finds the first live pair that holds the pawn and returns the opponent's outfit switch
        /// and the pawn's own weapon switch, whichever side the pawn is on. It returns false when
        /// nothing matches, and also copes with a list nulled by DoShutdown.
        /// </summary>
        public Boolean GetMaterialAudioSwitchesFromAttacker(PresentationPawn pawn, out AudioSwitchHandle defenderOutfitAudioSwitch, out AudioSwitchHandle attackerWeaponAudioSwitch)
        {
            defenderOutfitAudioSwitch = null;
            attackerWeaponAudioSwitch = null;

            if (pawn == null || pawn.IsDead)
            {
                return false;
            }

            Int32 count = this.battlingPairsForMaterials == null ? 0 : this.battlingPairsForMaterials.Count;
            for (Int32 i = 0; i < count; i++)
            {
                PawnPair pair = this.battlingPairsForMaterials[i];
                if (pair.AttackerPawn == null || pair.DefenderPawn == null || pair.AttackerPawn.IsDead || pair.DefenderPawn.IsDead)
                {
                    continue;
                }

                if (pair.AttackerPawn == pawn)
                {
                    defenderOutfitAudioSwitch = pair.DefenderPawn.Definition.GetMaterialAudioSwitchHandle(true).AudioSwitchHandle;
                    attackerWeaponAudioSwitch = pair.AttackerPawn.Definition.WeaponAudioSwitchHandle;
                    return true;
                }

                if (pair.DefenderPawn == pawn)
                {
                    defenderOutfitAudioSwitch = pair.AttackerPawn.Definition.GetMaterialAudioSwitchHandle(true).AudioSwitchHandle;
                    attackerWeaponAudioSwitch = pair.DefenderPawn.Definition.WeaponAudioSwitchHandle;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Finds the first live pair that holds the pawn. attackerMaterial becomes the opponent's
        /// MainhandTag and defenderMaterial the pawn's own impact material, whichever side it is
        /// on. It logs a warning and returns false when no live pair matches.
        /// </summary>
        public Boolean GetMaterialsFromDefender(PresentationPawn pawn, out String attackerMaterial, out String defenderMaterial)
        {
            attackerMaterial = null;
            defenderMaterial = null;
            if (pawn == null || pawn.IsDead)
            {
                return false;
            }

            Int32 count = this.battlingPairsForMaterials.Count;
            for (Int32 i = 0; i < count; i++)
            {
                PawnPair pair = this.battlingPairsForMaterials[i];
                if (pair.AttackerPawn == null || pair.DefenderPawn == null || pair.AttackerPawn.IsDead || pair.DefenderPawn.IsDead)
                {
                    continue;
                }

                if (pair.DefenderPawn == pawn)
                {
                    attackerMaterial = pair.AttackerPawn.Definition.MainhandTag;
                    defenderMaterial = this.GetImpactMaterial(pair.DefenderPawn);
                    return true;
                }

                if (pair.AttackerPawn == pawn)
                {
                    attackerMaterial = pair.DefenderPawn.Definition.MainhandTag;
                    defenderMaterial = this.GetImpactMaterial(pair.AttackerPawn);
                    return true;
                }
            }

            Diagnostics.LogWarning("Could not find {0} in the list of pawns in battle", pawn);
            return false;
        }

        /// <summary>
        /// A dead pawn reports its equipment tag and a living one its offhand tag; a null pawn or
        /// definition gives an empty string.
        /// </summary>
        public String GetImpactMaterial(PresentationPawn pawn)
        {
            if (pawn?.Definition == null)
            {
                return String.Empty;
            }

            if (pawn.IsDead)
            {
                return pawn.Definition.EquipmentTag;
            }
            else
            {
                return pawn.Definition.OffhandTag;
            }
        }
        #endregion

        #region Fights
        /// <summary>
        /// Fills the gaps of one pair. A missing or dead attacker is replaced by the first fit pawn
        /// in grid order, and nothing changes if none is fit. A missing or dead defender is
        /// replaced by the nearest fit candidate whose line is not blocked by another defender. The
        /// pair is written only when both sides were found.
        /// </summary>
        public void FillPawnPair(ref PawnPair pair, List<PawnPair> pairs, PresentationBattleUnit attackerUnit, List<PresentationPawn> attackerAvailablePawns, PresentationBattleUnit defenderUnit, List<PresentationPawn> defenderAvailablePawns, Int32 pairIndex, Int32 maxActivePairCount, Boolean checkRaycast)
        {
            PresentationPawn pawnFromAttacker = pair.AttackerPawn;
            PresentationPawn pawnFromDefender = pair.DefenderPawn;
            if (pawnFromAttacker == null || pawnFromAttacker.IsDead)
            {
                // GetBestPawnToFight sorts attackerAvailablePawns in place by grid position, so
                // the caller's list order changes.
                PresentationPawn bestPawnToFight = this.GetBestPawnToFight(attackerUnit.PresentationUnit, attackerAvailablePawns, pairIndex, pairs, true, true);
                if (bestPawnToFight == null)
                {
                    return;
                }
                pawnFromAttacker = bestPawnToFight;
            }
            if (pawnFromDefender == null || pawnFromDefender.IsDead)
            {
                PresentationPawn closestDefender = null;
                Single closestDistance = Single.MaxValue;
                Int32 count = defenderAvailablePawns.Count;
                for (Int32 i = 0; i < count; i++)
                {
                    PresentationPawn candidate = defenderAvailablePawns[i];
                    if (this.IsPawnFitForFight(candidate, pairs, false, false))
                    {
                        Vector3 attackerPosition = pawnFromAttacker.Transform.position;
                        Vector3 candidatePosition = candidate.Transform.position;
                        Single distance = Vector3.Distance(attackerPosition, candidatePosition);
                        if (distance < closestDistance)
                        {
                            PresentationPawn blockingPawn = null;
                            Single fightDistance = this.GetFightDistance(pawnFromAttacker, candidate, false, false);
                            // Blocking is only tested beyond fight distance; a candidate already
                            // within reach is accepted as it is.
                            if (checkRaycast && distance > fightDistance)
                            {
                                Vector3 toCandidate = candidatePosition - attackerPosition;
                                Single magnitude = toCandidate.magnitude;

                                // Ray targets must be ordered and only the first valid ally can be selected
                                Ray ray = new Ray(attackerPosition, toCandidate);
                                // The ray is tested against every other available defender's
                                // sphere collider up to the candidate's distance; any hit rejects
                                // the candidate.
                                for (Int32 j = 0; j < count; j++)
                                {
                                    PresentationPawn otherDefender = defenderAvailablePawns[j];
                                    RaycastHit raycastHit;
                                    if (otherDefender != candidate && otherDefender.SphereCollider != null && otherDefender.SphereCollider.Raycast(ray, out raycastHit, magnitude))
                                    {
                                        blockingPawn = otherDefender;
                                        break;
                                    }
                                }
                            }
                            if (blockingPawn == null)
                            {
                                closestDefender = candidate;
                                closestDistance = distance;
                            }
                        }
                    }
                }
                pawnFromDefender = closestDefender;
            }
            if (pawnFromAttacker != null && pawnFromDefender != null)
            {
                pair.AttackerPawn = pawnFromAttacker;
                pair.DefenderPawn = pawnFromDefender;
            }
        }

        /// <summary>
        /// Finishes the opening lineup. Defenders that are in no pair stop protecting. Each
        /// attacker left over gets a position from ComputeExtraAttackerPositions and a short
        /// approach path ending there, appended to its current path when that can be modified, or
        /// otherwise run as a new point path at a speed drawn from its length.
        /// </summary>
        public void OnFirstFightLineupCompleted(PresentationUnit attackerUnit, PresentationUnit defenderUnit, List<PresentationPawn> attackerAvailablePawns, List<PresentationPawn> defenderAvailablePawns, List<PawnPair> pawnPairs, Boolean isCavalry, ref PresentationUnitsFightData fightData)
        {
            Int32 count = defenderUnit.Pawns.Count;
            for (Int32 i = 0; i < count; i++)
            {
                PresentationPawn presentationPawn = defenderUnit.Pawns[i];
                if (this.GetPawnPair(presentationPawn, pawnPairs, false) == null)
                {
                    // Stop protecting if a pawn is not part of a pair
                    presentationPawn.SetProtectAnimation(ProtectAnimationType.None, true, null);
                }
            }
            if (attackerAvailablePawns.Count != 0)
            {
                // Fills the static start and end arrays, and its sort of attackerAvailablePawns
                // makes index j below match slot j in those arrays.
                this.ComputeExtraAttackerPositions(attackerUnit, defenderUnit, attackerAvailablePawns, fightData);
                List<Vector3> path = new List<Vector3>(2);
                Int32 extraAttackerCount = attackerAvailablePawns.Count;
                for (Int32 j = 0; j < extraAttackerCount; j++)
                {
                    PresentationPawn extraAttacker = attackerAvailablePawns[j];
                    extraAttacker.IsCharging = false;
                    Vector3 position = extraAttacker.Transform.position;
                    Vector3 startPosition = PresentationChoreographyController.workingAttackerStartPositions[j];
                    Vector3 endPosition = PresentationChoreographyController.workingAttackerEndPositions[j];
                    Transform targetTransform = PawnHelper.GetNearestPawnTo(endPosition, defenderUnit.Pawns, -1).Transform;
                    Vector3 targetPosition = PawnHelper.Flatten(targetTransform.position);
                    Presentation.PresentationWorldController.UnifyPositionCyclicity(position, ref targetPosition);
                    // The approach passes through a point FaceOffPushBackDistanceFight beyond the
                    // end position on the side away from the nearest defender, then steps into the
                    // end position.
                    Vector3 direction = (endPosition - targetPosition).normalized * this.FaceOffPushBackDistanceFight;
                    path.Clear();
                    path.Add(endPosition + direction);
                    path.Add(endPosition);
                    if (extraAttacker.CanModifyPath())
                    {
                        extraAttacker.AppendPath(path, targetTransform, Int32.MaxValue, new PawnActionComplete(this.OnExtraAttackerMovementCompleted), true);
                    }
                    else
                    {
                        path.Insert(0, startPosition);
                        Presentation.PresentationWorldController.UnifyPositionsCyclicity(position, path);
                        // Only non-cavalry paths are Bezier-smoothed; cavalry keeps the straight
                        // three-point path.
                        if (!isCavalry)
                        {
                            this.SmoothCurve(path, -1f);
                        }
                        // ChargeFightDistance is counted on top of the path length before the
                        // speed curve is read.
                        Single percentage = this.ComputeSpeedPercentageFromPath(path, this.ChargeFightDistance);
                        PresentationPawn.MoveAlongPoints moveAlongPoints = new PresentationPawn.MoveAlongPoints(path, percentage, attackerUnit.PresentationUnitDefinition.CoordinationValues.CoordinateAttackMovement, false, true, false, targetTransform, Int32.MaxValue)
                        {
                            ForbidDeceleration = true
                        };
                        extraAttacker.DoMoveAlongPoints(ref moveAlongPoints, new PawnActionComplete(this.OnExtraAttackerMovementCompleted));
                    }
                }
            }
        }

        /// <summary>
        /// Chooses which defenders may be paired. Without formation behaviour, every pawn is
        /// available. Otherwise the first priority level from 0 to 4 that has pawns contributes all
        /// of them, and later levels add at most (pawns to kill minus pawns taken) divided by 3,
        /// truncated. For example, 10 kills with 4 pawns at the first level allow 2 more.
        /// </summary>
        public List<PresentationPawn> GetDefenderAvailablePawns(PresentationBattleUnit defenderBattleUnit, Int32 defenderPawnsToKill)
        {
            List<PresentationPawn> availablePawns = new List<PresentationPawn>();
            if (!defenderBattleUnit.PresentationUnit.ShouldUseFormationBehaviour(false))
            {
                availablePawns.AddRange(defenderBattleUnit.PresentationUnit.Pawns);
                return availablePawns;
            }

            List<PresentationPawn> remainingPawns = new List<PresentationPawn>(defenderBattleUnit.PresentationUnit.Pawns);
            Int32 pawnCap = -1;
            Int32 firstPriority = -1;
            // Collects defenders by formation priority 0–4. pawnCap is -1 (no limit) until the first
            // priority that yields pawns sets a cap.
            for (Int32 i = 0; i <= 4; i++)
            {
                // The walk runs backward so RemoveAt does not skip pawns, and it stops as soon as
                // the cap reaches 0.
                for (Int32 j = remainingPawns.Count - 1; j >= 0 && pawnCap != 0; j--)
                {
                    PresentationPawn presentationPawn = remainingPawns[j];
                    if (presentationPawn.FormationAnimationInfo.GetPriority() == i)
                    {
                        availablePawns.Add(presentationPawn);
                        remainingPawns.RemoveAt(j);
                        if (pawnCap > 0)
                        {
                            pawnCap--;
                        }
                        if (firstPriority == -1)
                        {
                            firstPriority = i;
                        }
                    }
                }
                if (i == firstPriority)
                {
                    pawnCap = (Int32)((defenderPawnsToKill - availablePawns.Count) / 3f);
                    // A cap of zero or less after the first level ends the search, so no
                    // lower-priority pawn is added.
                    if (pawnCap <= 0 && availablePawns.Count > 0)
                    {
                        break;
                    }
                    AllocFreeSorter.Sort<PresentationPawn>(remainingPawns, PresentationUnit.ComparePawnsByGridPositionDelegate);
                    // Reversing after the sort makes the backward walk visit the remaining pawns
                    // in ascending grid order.
                    remainingPawns.Reverse();
                }
            }
            return availablePawns;
        }

        /// <summary>
        /// Builds the opening melee pairs. Both lists are sorted by grid position, and each
        /// attacker gets a target dummy position. Defenders then pick attackers in order: the first
        /// pawnPairCount take the nearest remaining attacker and remove it, and the rest form fake
        /// pairs with the nearest attacker from the full copy, so attackers can repeat there. It
        /// needs at least pawnPairCount attackers.
        /// </summary>
        public void FillInitialMeleePawnPairing(PresentationBattleUnit attackerBattleUnit, PresentationBattleUnit defenderBattleUnit, ref List<PresentationPawn> attackerAvailablePawns, ref List<PresentationPawn> defenderAvailablePawns, Int32 pawnPairCount, out List<PawnPair> pawnPairs, out List<PawnPair> fakePawnPairs)
        {
            Single fromOrientationAngle = attackerBattleUnit.PresentationUnit.FormationAngle;
            Int32 largestPawnCount = Mathf.Max(attackerBattleUnit.PresentationUnit.Pawns.Count, defenderBattleUnit.PresentationUnit.Pawns.Count);
            pawnPairs = new List<PawnPair>(pawnPairCount);
            fakePawnPairs = new List<PawnPair>(largestPawnCount - pawnPairCount);

            // Sort pawns to approximately respect inner position
            AllocFreeSorter.Sort<PresentationPawn>(attackerAvailablePawns, PresentationUnit.ComparePawnsByGridPositionDelegate);
            AllocFreeSorter.Sort<PresentationPawn>(defenderAvailablePawns, PresentationUnit.ComparePawnsByGridPositionDelegate);

            Int32 attackerPawnCount = attackerAvailablePawns.Count;
            Vector3 defenderPosition = WorldPositionExtensions.ToVector3(defenderBattleUnit.WorldPosition, true);
            List<Vector3> availableAttackerDummyPositions = new List<Vector3>(attackerPawnCount);
            Boolean sameRowAttack = attackerBattleUnit.PresentationUnit.PresentationUnitDefinition.CoordinationValues.SameRowAttack;
            for (Int32 i = 0; i < attackerPawnCount; i++)
            {
                Cyrotor.Mercury.Data.PresentationUnitFormationDummy dummy = attackerAvailablePawns[i].Dummy;
                if (sameRowAttack)
                {
                    // With SameRowAttack the attacker's current dummy is used; otherwise its slot
                    // is computed as if its formation stood on the defender tile at the attacker's
                    // angle.
                    availableAttackerDummyPositions.Add(dummy.Transform.position);
                }
                else
                {
                    availableAttackerDummyPositions.Add(dummy.GetTheoreticalPosition(defenderPosition, fromOrientationAngle, true));
                }
            }
            // Copies taken before any removal let fake pairs choose among all attackers.
            List<Vector3> fakePairDummyPositions = new List<Vector3>(availableAttackerDummyPositions);
            List<PresentationPawn> availableAttackerPawns = new List<PresentationPawn>(attackerAvailablePawns);
            Int32 defenderPawnCount = defenderAvailablePawns.Count;
            for (Int32 j = 0; j < defenderPawnCount; j++)
            {
                // first build static pawns pairs as many as possible
                //     and don't stop when attackers are finished
                // then build "fake" pairs
                Boolean isNormalPair = j < pawnPairCount; // Is real PawnPair
                PresentationPawn defenderPawn = defenderAvailablePawns[j];
                Vector3 position = defenderPawn.Transform.position;

                // Real pairs draw from attackerAvailablePawns itself, so on return the caller's
                // list holds only the attackers left unpaired.
                List<PresentationPawn> availablePawns = isNormalPair ? attackerAvailablePawns : availableAttackerPawns;
                List<Vector3> availablePositions = isNormalPair ? availableAttackerDummyPositions : fakePairDummyPositions;
                List<PawnPair> outputPairs = isNormalPair ? pawnPairs : fakePawnPairs;

                Int32 nearestPositionIndexTo = PawnHelper.GetNearestPositionIndexTo(position, availablePositions);
                PresentationPawn attackerPawn = availablePawns[nearestPositionIndexTo];
                outputPairs.Add(new PawnPair(attackerPawn, defenderPawn, true, !isNormalPair));
                if (isNormalPair)
                {
                    availablePositions.RemoveAt(nearestPositionIndexTo);
                    availablePawns.RemoveAt(nearestPositionIndexTo);
                }
            }
        }

        /// <summary>
        /// Cavalry pairing sets attackers only, in the list's current order without sorting: the
        /// first pawnPairCount become real pairs, the rest fake pairs, and defenders stay null for
        /// later filling.
        /// </summary>
        public void FillInitialCavalryPawnPairing(PresentationBattleUnit attackerBattleUnit, PresentationBattleUnit defenderBattleUnit, ref List<PresentationPawn> attackerAvailablePawns, ref List<PresentationPawn> defenderAvailablePawns, Int32 pawnPairCount, out List<PawnPair> pawnPairs, out List<PawnPair> fakePawnPairs)
        {
            Int32 largestPawnCount = Mathf.Max(attackerBattleUnit.PresentationUnit.Pawns.Count, defenderBattleUnit.PresentationUnit.Pawns.Count);
            pawnPairs = new List<PawnPair>(pawnPairCount);
            fakePawnPairs = new List<PawnPair>(largestPawnCount - pawnPairCount);

            Int32 attackerPawnCount = attackerAvailablePawns.Count;
            for (Int32 i = 0; i < attackerPawnCount; i++)
            {
                Boolean isNormalPair = i < pawnPairCount;
                PresentationPawn attackerPawn = attackerAvailablePawns[i];
                List<PawnPair> outputPairs = isNormalPair ? pawnPairs : fakePawnPairs;
                outputPairs.Add(new PawnPair(attackerPawn, null, true, !isNormalPair));
            }
        }

        /// <summary>
        /// A pawn is fit when it is not moving along tiles (unless ignored), reports itself
        /// available, and belongs to no pair in the given list, fake pairs included.
        /// </summary>
        public Boolean IsPawnFitForFight(PresentationPawn pawn, List<PawnPair> pawnPairs, Boolean ignoreUnitMoving = false, Boolean ignorePawnMoving = true)
        {
            if (!ignoreUnitMoving && pawn.IsMovingAlongTiles)
            {
                return false;
            }

            if (!pawn.IsAvailable(true, ignorePawnMoving, true, true))
            {
                return false;
            }

            if (this.GetPawnPair(pawn, pawnPairs, false) != null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sorts the list in place by grid position and returns the first fit pawn, or null.
        /// </summary>
        private PresentationPawn GetBestPawnToFight(PresentationUnit unit, List<PresentationPawn> pawns, Int32 column, List<PawnPair> pawnPairs, Boolean ignoreUnitMoving = false, Boolean ignorePawnMoving = true)
        {
            AllocFreeSorter.Sort<PresentationPawn>(pawns, PresentationUnit.ComparePawnsByGridPositionDelegate);
            Int32 pawnCount = pawns.Count;
            for (Int32 i = 0; i < pawnCount; i++)
            {
                if (this.IsPawnFitForFight(pawns[i], pawnPairs, ignoreUnitMoving, ignorePawnMoving))
                {
                    return pawns[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first pair that holds the pawn on either side. With onlyRealPair, only pairs
        /// that are pre-fight and not fake count.
        /// </summary>
        private PawnPair GetPawnPair(PresentationPawn pawn, List<PawnPair> pawnPairs, Boolean onlyRealPair)
        {
            Int32 count = pawnPairs.Count;
            for (Int32 i = 0; i < count; i++)
            {
                PawnPair pawnPair = pawnPairs[i];
                if (pawnPair.AttackerPawn == pawn || pawnPair.DefenderPawn == pawn)
                {
                    if (!onlyRealPair || (!pawnPair.IsFakePair && pawnPair.IsPreFightPair))
                    {
                        return pawnPairs[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Places the attackers that got no pair. Defenders, inflated by FightDistance, and the
        /// ends of planned paths become obstacles. Each pawn starts at its flattened position, is
        /// spread sideways, then marches along the attack direction until it reaches the defender
        /// front or the first obstacle. The forward spread is added next, and the pawn then becomes
        /// an obstacle itself.
        /// </summary>
        private void ComputeExtraAttackerPositions(PresentationUnit attackerUnit, PresentationUnit defenderUnit, List<PresentationPawn> attackerAvailablePawns, PresentationUnitsFightData fightData)
        {
            Vector3 worldPosition = attackerUnit.PresentationEntityHolder.Transform.position;
            Vector3 direction = Vector3.zero;
            Int32 attackerPairLength = fightData.AttackTrajectoryByAttacker.Count;
            Int32 length = attackerAvailablePawns.Count;
            workingObstacles.Clear();
            Int32 defenderCount = defenderUnit.Pawns.Count;
            for (Int32 i = 0; i < defenderCount; i++)
            {
                PresentationPawn pawn = defenderUnit.Pawns[i];
                Vector3 bounds = pawn.SphereCollider.bounds.size + Vector3.one * FightDistance;
                Vector3 pawnPosition = pawn.Transform.position;
                Presentation.PresentationWorldController.UnifyPositionCyclicity(worldPosition, ref pawnPosition);
                workingObstacles.Add(new Bounds(PawnHelper.Flatten(pawnPosition), bounds));
            }

            Single distance = Single.MaxValue;
            foreach (var trajectoryPair in fightData.AttackTrajectoryByAttacker)
            {
                List<Vector3> pathPositions = trajectoryPair.Value;
                Vector3 pathStart = PawnHelper.Flatten(pathPositions[0]);
                Vector3 pathEnd = PawnHelper.Flatten(pathPositions[pathPositions.Count - 1]);
                workingObstacles.Add(new Bounds(pathEnd, trajectoryPair.Key.SphereCollider.bounds.size));
                Vector3 pathDelta = pathEnd - pathStart;
                // With exactly one planned path, its vector gives both direction and length; with
                // several, the shortest length is kept and the direction comes from the unit tiles
                // below.
                if (attackerPairLength == 1)
                {
                    direction = pathDelta;
                    distance = pathDelta.magnitude;
                    break;
                }
                distance = Mathf.Min(distance, pathDelta.magnitude);
            }

            Int32 stepCount = attackerUnit.CurrentMovementPath.StepCount;
            WorldPosition attackerDestination;
            if (stepCount > 0)
            {
                attackerDestination = new WorldPosition(attackerUnit.CurrentMovementPath.Steps[stepCount - 1].TileIndex);
            }
            else
            {
                attackerDestination = attackerUnit.WorldPosition;
            }
            Vector3 unitDirection;
            if (attackerPairLength == 1)
            {
                unitDirection = direction.normalized;
            }
            else
            {
                Vector3 defenderUnitPosition = WorldPositionExtensions.ToVector3(defenderUnit.WorldPosition, false);
                Vector3 attackerDestinationPosition = WorldPositionExtensions.ToVector3(attackerDestination, false);
                Presentation.PresentationWorldController.UnifyPositionCyclicity(worldPosition, ref defenderUnitPosition);
                Presentation.PresentationWorldController.UnifyPositionCyclicity(worldPosition, ref attackerDestinationPosition);
                Vector3 attackerToDefender = defenderUnitPosition - attackerDestinationPosition;
                unitDirection = attackerToDefender.normalized;
                direction = unitDirection * distance;
            }
            AllocFreeSorter.Sort<PresentationPawn>(attackerAvailablePawns, PresentationUnit.ComparePawnsByGridPositionDelegate);
            if (length > PresentationChoreographyController.workingAttackerEndPositions.Length)
            {
                Array.Resize<Vector3>(ref PresentationChoreographyController.workingAttackerStartPositions, length * 2);
                Array.Resize<Vector3>(ref PresentationChoreographyController.workingAttackerEndPositions, length * 2);
                Array.Resize<Vector3>(ref PresentationChoreographyController.workingAttackerLocalDilatation, length * 2);
            }
            for (Int32 j = 0; j < length; j++)
            {
                PresentationPawn attackerPawn = attackerAvailablePawns[j];
                // A moving pawn starts from its current destination, so the placement does not
                // fight its running move.
                Vector3 startPosition = (attackerPawn.IsMoving(false, false) ? attackerPawn.GetCurrentDestinationPoint(true) : attackerPawn.Transform.position);
                PawnHelper.Flatten(ref startPosition);
                Presentation.PresentationWorldController.UnifyPositionCyclicity(worldPosition, ref startPosition);
                PresentationChoreographyController.workingAttackerStartPositions[j] = startPosition;
                PresentationChoreographyController.workingAttackerEndPositions[j] = startPosition;
            }
            Vector3 attackerFrontPosition = attackerUnit.Formation.ComputeCenterFrontDummyPosition(attackerUnit.FormationOrientationIndex);
            Vector3 defenderFrontPosition;
            // A unit with one pawn has no meaningful front row, so that pawn's own flattened
            // position serves as the front.
            if (defenderCount > 1)
            {
                defenderFrontPosition = defenderUnit.Formation.ComputeCenterFrontDummyPosition(defenderUnit.FormationOrientationIndex);
            }
            else
            {
                defenderFrontPosition = PawnHelper.Flatten(defenderUnit.Pawns[0].Transform.position);
            }
            Presentation.PresentationWorldController.UnifyPositionCyclicity(worldPosition, ref attackerFrontPosition);
            Presentation.PresentationWorldController.UnifyPositionCyclicity(worldPosition, ref defenderFrontPosition);
            Transform transform = attackerUnit.PresentationEntityHolder.Transform;
            for (Int32 k = 0; k < length; k++)
            {
                PresentationPawn attackerPawn = attackerAvailablePawns[k];
                Vector3 dummyPosition = PawnHelper.Flatten(attackerPawn.Dummy.Transform.position);
                Presentation.PresentationWorldController.UnifyPositionCyclicity(worldPosition, ref dummyPosition);
                // A master value of 0 gives the maximum spread and 1 the minimum; 0.25 with 1.5
                // and 0.5 gives 1.25.
                Single dilatation = Mathf.Lerp(MaximumExtraAttackersDilatation, MinimumExtraAttackersDilatation, attackerUnit.PresentationUnitDefinition.CoordinationMasterValue);
                if (FormationDilatationType == AttackFormationDilatationType.Triangular)
                {
                    // Row ratio is the pawn's row divided by its row's length minus 1; for
                    // example, row 1 in a three-wide row gives 0.5.
                    Single rowRatio = (Single)attackerPawn.FormationRow / (Single)(attackerUnit.PawnsGrid[attackerPawn.FormationRow].Length - 1);
                    dilatation *= rowRatio * TriangularDilatationCoefficient;
                }
                Vector3 fromFront = dummyPosition - attackerFrontPosition;
                Vector3 localDilatation = fromFront.normalized;
                localDilatation = transform.InverseTransformDirection(localDilatation);
                // The random dummy offset is added before scaling, so it is enlarged by the same
                // dilatation.
                localDilatation += UnityExtensions.ToXZVector3(attackerUnit.GetRandomDummyOffset(false));
                localDilatation *= dilatation;
                PresentationChoreographyController.workingAttackerLocalDilatation[k] = localDilatation;
                // Only the local x part is applied now; the local z part is held back until after
                // the march so obstacles are tested from the spread line.
                PresentationChoreographyController.workingAttackerEndPositions[k] += transform.TransformVector(new Vector3(localDilatation.x, 0f, 0f));
            }
            for (Int32 l = 0; l < length; l++)
            {
                PresentationPawn attackerPawn = attackerAvailablePawns[l];
                Vector3 endPosition = PresentationChoreographyController.workingAttackerEndPositions[l];
                // The travel is the distance to the defender front measured along the attack
                // direction.
                Vector3 toDefenderFront = Vector3.Project(defenderFrontPosition - endPosition, unitDirection);
                Single magnitude = toDefenderFront.magnitude;
                Ray ray = new Ray(endPosition, unitDirection);
                Single travelDistance = magnitude;
                // Later obstacles, including pawns placed earlier in this loop, can only shorten
                // the travel, never lengthen it.
                for (Int32 m = workingObstacles.Count - 1; m >= 0; m--)
                {
                    Bounds obstacle = workingObstacles[m];
                    Single hitDistance;
                    if (obstacle.IntersectRay(ray, out hitDistance) && hitDistance < travelDistance)
                    {
                        travelDistance = hitDistance;
                        // The first defenderCount obstacles are defenders. Their hit distance is clamped at
                        // 0, so a pawn already inside one does not move backward.
                        if (m < defenderCount)
                        {
                            travelDistance = Mathf.Max(0f, travelDistance);
                        }
                    }
                }
                endPosition += travelDistance * unitDirection;
                if (this.FormationDilatationType != AttackFormationDilatationType.NoDilatation)
                {
                    Vector3 localDilatation = PresentationChoreographyController.workingAttackerLocalDilatation[l];
                    endPosition += transform.TransformVector(new Vector3(0f, 0f, localDilatation.z));
                }
                PresentationChoreographyController.workingAttackerEndPositions[l] = endPosition;
                // Each placed pawn becomes an obstacle, so the next one stops short of it.
                workingObstacles.Add(new Bounds(endPosition, attackerPawn.SphereCollider.bounds.size));
            }
        }

        /// <summary>
        /// After an extra attacker arrives, it may play an idle-alt. This only happens if it is
        /// still an attacker, a fight with a complete pair is running, and it is not in a real
        /// pair; the chance is FightIdleAltChance divided by the available attacker count.
        /// </summary>
        private void OnExtraAttackerMovementCompleted(PresentationPawn extraAttacker)
        {
            if (extraAttacker.ChoreographyRole != ChoreographyRoleType.Attacker)
            {
                return;
            }
            PresentationUnitsFightData presentationUnitsFightData = (extraAttacker.PresentationUnit.PresentationEntityHolder as PresentationBattleUnit)?.FightData;
            if (presentationUnitsFightData == null || !presentationUnitsFightData.IsAnyFightInProgressWithCompletePair(false))
            {
                return;
            }
            PawnPair pawnPair = this.GetPawnPair(extraAttacker, presentationUnitsFightData.PawnPairs, false);
            if (pawnPair != null && !pawnPair.IsFakePair)
            {
                return;
            }
            if (extraAttacker.Random.NextDouble() <= FightIdleAltChance / presentationUnitsFightData.AttackerAvailablePawns.Count)
            {
                extraAttacker.IdleAltFSM.ForceTriggerWithUnitDelay(-1);
            }
        }

        /// <summary>
        /// Each update, available pawns on both sides of melee fights turn toward the nearest enemy
        /// when it lies more than LookAtPawnDeltaAngle off their forward. Fights with an invalid
        /// key, a missing unit or a ranged attacker are skipped.
        /// </summary>
        private void UpdateAvailablePawnsLookAt()
        {
            foreach (var pair in this.presentationUnitsFightDatas)
            {
                if (!pair.Key.IsValid)
                {
                    continue;
                }
                PresentationUnitsFightData presentationUnitsFightData = pair.Value;
                if (presentationUnitsFightData.AttackerBattleUnit == null || presentationUnitsFightData.DefenderBattleUnit == null || presentationUnitsFightData.IsAttackerRanged)
                {
                    continue;
                }
                for (Int32 i = 0; i < 2; i++)
                {
                    // Let the not attacking pawns a chance to interact with those attacking
                    Boolean unitIsAttacker = i == 0;
                    List<PresentationPawn> availablePawns = i == 0 ? presentationUnitsFightData.AttackerAvailablePawns : presentationUnitsFightData.DefenderAvailablePawns;
                    List<PresentationPawn> allPawns = unitIsAttacker ? presentationUnitsFightData.DefenderBattleUnit.PresentationUnit.Pawns : presentationUnitsFightData.AttackerBattleUnit.PresentationUnit.Pawns;
                    if (availablePawns == null || allPawns == null)
                    {
                        return;
                    }

                    Int32 count = availablePawns.Count;
                    for (Int32 j = 0; j < count; j++)
                    {
                        PresentationPawn pawn = availablePawns[j];
                        if (pawn.AvoidUnitFacingStaticRotation || !pawn.IsAvailable(false, false, true, true))
                        {
                            continue;
                        }
                        PresentationPawn nearestPawn = PawnHelper.GetNearestPawn(pawn, allPawns);
                        if (nearestPawn == null || Mathf.Abs(Vector3.SignedAngle(pawn.Transform.forward, nearestPawn.Transform.position - pawn.Transform.position, Vector3.up)) <= LookAtPawnDeltaAngle)
                        {
                            continue;
                        }

                        RotationAnimationPolicy ruleForRotationAnimation;
                        // Turning may animate only when the fight is resolved, the target is not
                        // moving along tiles and the pawn is not already rotating; otherwise it
                        // turns without animation.
                        if (presentationUnitsFightData.AttackersToKillRemaining == 0 && presentationUnitsFightData.DefendersToKillRemaining == 0 && !nearestPawn.IsMovingAlongTiles && !pawn.IsAnyAnimationFSMRunning(pawn.RotationFSM, null))
                        {
                            ruleForRotationAnimation = RotationAnimationPolicy.DontWait;
                        }
                        else
                        {
                            ruleForRotationAnimation = RotationAnimationPolicy.NoAnimation;
                        }

                        pawn.SetPawnToLook(nearestPawn, this.LookAtPawnDeltaAngle, ruleForRotationAnimation, null);
                    }
                }
            }
        }
        #endregion

        #region Useful Methods
        /// <summary>
        /// Polyline length plus addedLength, read from the speed curve and clamped to 0–1. For
        /// example, points (0,0,0), (3,0,0), (3,0,4) with an added 1 give a length of 8.
        /// </summary>
        public Single ComputeSpeedPercentageFromPath(List<Vector3> path, Single addedLength = 0f)
        {
            Single pathLength = addedLength;
            Int32 count = path.Count;
            for (Int32 i = 1; i < count; i++)
            {
                pathLength += (path[i] - path[i - 1]).magnitude;
            }
            return Mathf.Clamp01(this.AttackTrajectorySpeedByDistanceCurve.Evaluate(pathLength));
        }

        /// <summary>
        /// Shortens a path so it ends distance away from target. Segments are scanned from the end,
        /// each sampled from its far end toward its start in step increments. The first sample at
        /// or beyond distance becomes the new end, and segments entirely inside the radius are
        /// dropped. A 3-unit segment ending on the target with distance 1 ends at t = 0.35, 1.05
        /// units away; if nothing qualifies, only the first point remains.
        /// </summary>
        public void CutPathUntilDistanceTo(Vector3 target, Single distance, ref List<Vector3> positions, Single step = 0.05f)
        {
            if (positions == null)
            {
                return;
            }
            if (positions.Count < 2)
            {
                return;
            }
            for (Int32 i = positions.Count - 2; i >= 0; i--)
            {
                Vector3 segmentEnd = positions[i + 1];
                Vector3 segmentStart = positions[i];
                for (Single lerpFactor = 0f; lerpFactor <= 1f; lerpFactor += step)
                {
                    Vector3 sample = Vector3.Lerp(segmentEnd, segmentStart, lerpFactor);
                    if (Vector3.Distance(target, sample) >= distance)
                    {
                        positions[i + 1] = sample;
                        return;
                    }
                }
                positions.RemoveAt(i + 1);
            }
        }

        /// <summary>
        /// Drops leading points whose z in the transform's local space is below minValue, stopping
        /// at the first point that reaches it; it may empty the list.
        /// </summary>
        public void CutPathToReachFrom(ref List<Vector3> positions, Transform transform, Single minValue)
        {
            for (Int32 count = positions.Count; 0 < count; count--)
            {
                Vector3 firstPoint = positions[0];
                if (transform.InverseTransformPoint(firstPoint).z >= minValue)
                {
                    break;
                }
                positions.RemoveAt(0);
            }
        }

        /// <summary>
        /// Drops trailing points whose local z exceeds maxValue, stopping at the first point within
        /// it; it may empty the list.
        /// </summary>
        public void CutPathToReachTo(ref List<Vector3> positions, Transform transform, Single maxValue)
        {
            for (Int32 count = positions.Count; 0 < count; count--)
            {
                Vector3 lastPoint = positions[positions.Count - 1];
                if (transform.InverseTransformPoint(lastPoint).z <= maxValue)
                {
                    break;
                }
                positions.RemoveAt(positions.Count - 1);
            }
        }

        /// <summary>
        /// Walks from the end while distance to the reference keeps falling toward the end. At the
        /// first point farther than its successor, everything before that point is removed.
        /// Distances 5, 3, 4, 2, 1 keep the last three points.
        /// </summary>
        public void CutStrayPointsFromPath(ref List<Vector3> positions, Vector3 referencePoint)
        {
            Single previousDistance = Single.MaxValue;
            for (Int32 count = positions.Count - 1; 0 <= count; count--)
            {
                Vector3 point = positions[count];
                Single pointDistance = Vector3.Distance(point, referencePoint);
                if (pointDistance > previousDistance)
                {
                    positions.RemoveRange(0, count);
                    break;
                }
                previousDistance = pointDistance;
            }
        }
        #endregion

        /// <summary>
        /// Distance at which two pawns are in contact: the base distance plus both half radii, plus
        /// the movement margin when a move is being planned. For example, FightDistance 0.5 with
        /// half radii 0.4 and 0.6 gives 1.5.
        /// </summary>
        public Single GetFightDistance(PresentationPawn attacker, PresentationPawn defender, Boolean isCharge, Boolean isMovement)
        {
            Single distance = isCharge ? this.ChargeFightDistance : this.FightDistance;
            distance += attacker.HalfRadius + defender.HalfRadius;
            if (isMovement)
            {
                distance += isCharge ? this.MinDistanceForCharge : this.MinDistanceForMovement;
            }
            return distance;
        }
        #region Curve / Trajectory
        /// <summary>
        /// Plans one attacker's approach to its defender. When already within charge distance, it
        /// returns an info with no path built. Otherwise it picks a type, builds the path and
        /// repeats until a build succeeds; only FrontThrough can fail, and its type is then
        /// forbidden so the next pick skips it. Pre-fight paths are stored for the attacker, and
        /// each attacking-unit trajectory is recorded under its defender.
        /// </summary>
        public AttackTrajectoryInfo ComputeAttackTrajectory(PawnPair pair, ref PresentationUnitsFightData fightData, Boolean startFromCurrentPosition = false, PresentationPawn finalTarget = null)
        {
            PresentationPawn pawnFromAttacker = pair.AttackerPawn;
            PresentationPawn pawnFromDefender = pair.DefenderPawn;
            AttackTrajectoryInfo trajectoryInfo = new AttackTrajectoryInfo
            {
                Pair = pair
            };

            // Start
            Vector3 startPosition;
            // A moving attacker plans from its current destination; otherwise from its flattened
            // position.
            if (!startFromCurrentPosition && pawnFromAttacker.IsMoving(false, false))
            {
                startPosition = pawnFromAttacker.GetCurrentDestinationPoint(false);
            }
            else
            {
                startPosition = PawnHelper.Flatten(pawnFromAttacker.Transform.position);
            }

            Vector3 previousPosition = startPosition;

            // End approximation
            Vector3 defenderPosition = pawnFromDefender.Transform.position;
            Single fightDistance = this.GetFightDistance(pawnFromAttacker, pawnFromDefender, true, true);
            Vector3 targetPosition = PawnHelper.Flatten(defenderPosition);
            Presentation.PresentationWorldController.UnifyPositionCyclicity(previousPosition, ref targetPosition);
            // Charge distance with movement margin is used, so only attackers that truly need to
            // travel get a path.
            if (Vector3.Distance(startPosition, targetPosition) < fightDistance)
            {
                return trajectoryInfo;
            }

            ChoreographyAttackTrajectory forbiddenTypeFlag = 0;
            pawnFromAttacker.CanModifyPath();

            Boolean trajectoryIsValid = false;
            do
            {
                trajectoryInfo.ClearTrajectory();
                this.PickAttackTrajectoryType(pair, startPosition, fightData, ref trajectoryInfo, forbiddenTypeFlag);
                WorldPosition worldPosition;
                if (pawnFromAttacker.PresentationUnit.CurrentMovementPath.StepCount > 0)
                {
                    // A non-empty movement path means the attacker unit will stand on its last
                    // step's tile.
                    worldPosition = new WorldPosition(pawnFromAttacker.PresentationUnit.CurrentMovementPath.Steps[pawnFromAttacker.PresentationUnit.CurrentMovementPath.StepCount - 1].TileIndex);
                }
                else
                {
                    worldPosition = pawnFromAttacker.PresentationUnit.WorldPosition;
                }
                Vector3 attackerUnitPosition = WorldPositionExtensions.ToVector3(worldPosition, false);
                Vector3 defenderUnitPosition = WorldPositionExtensions.ToVector3(pawnFromDefender.PresentationUnit.WorldPosition, false);

                Presentation.PresentationWorldController.UnifyPositionCyclicity(previousPosition, ref attackerUnitPosition);
                Presentation.PresentationWorldController.UnifyPositionCyclicity(previousPosition, ref defenderUnitPosition);

                trajectoryIsValid = this.ComputeAttackTrajectory(pawnFromAttacker, startPosition, attackerUnitPosition, pawnFromDefender, targetPosition, defenderUnitPosition, ref fightData.BreachPointsByTime, ref trajectoryInfo);

                // Attacker traj is invalid, so let's try again with attack forbidden
                if (!trajectoryIsValid)
                {
                    forbiddenTypeFlag |= trajectoryInfo.Type;
                }
            } while (!trajectoryIsValid);

            if (pair.IsPreFightPair)
            {
                if (!fightData.AttackTrajectoryByAttacker.ContainsKey(pawnFromAttacker))
                {
                    fightData.AttackTrajectoryByAttacker.Add(pawnFromAttacker, trajectoryInfo.AttackPath);
                }
                else
                {
                    fightData.AttackTrajectoryByAttacker[pawnFromAttacker] = trajectoryInfo.AttackPath;
                }
            }
            // Recording trajectories per defender lets PickAttackTrajectoryType steer later
            // attackers of the same defender away from types and sides already used.
            if (pawnFromAttacker.PresentationUnit == fightData.AttackerBattleUnit.PresentationUnit)
            {
                List<AttackTrajectoryInfo> defenderTrajectoryInfos;
                if (!fightData.AttackTrajectoryInfosByDefender.TryGetValue(pawnFromDefender, out defenderTrajectoryInfos))
                {
                    defenderTrajectoryInfos = new List<AttackTrajectoryInfo>();
                    fightData.AttackTrajectoryInfosByDefender.Add(pawnFromDefender, defenderTrajectoryInfos);
                }
                defenderTrajectoryInfos.Add(trajectoryInfo);
            }

            return trajectoryInfo;
        }

        /// <summary>
        /// Picks a trajectory type by weighted random roll. A non-pre-fight pair always goes
        /// Straight. Straight gets the maximum float weight for a front-row defender and 0
        /// otherwise. FrontThrough is weighted for deeper rows, Side when the horizontal neighbour
        /// flags allow it, and Back when the Down flag is clear. Forbidden types get 0, types
        /// already used on this defender drop to Single.Epsilon, and a Side or Back pick also gets
        /// a side direction.
        /// </summary>
        private void PickAttackTrajectoryType(PawnPair pair, Vector3 attackerPosition, PresentationUnitsFightData fightData, ref AttackTrajectoryInfo trajectoryInfo, ChoreographyAttackTrajectory forbiddenTypeFlag)
        {
            PresentationPawn attacker = pair.AttackerPawn;
            PresentationPawn defender = pair.DefenderPawn;
            if (!pair.IsPreFightPair)
            {
                trajectoryInfo.Type = ChoreographyAttackTrajectory.Straight;
                return;
            }
            DirectionFlag pawnNeighbourDirections = defender.PresentationUnit.GetPawnNeighbourDirections(defender, false);
            DirectionFlag directionFlag = pawnNeighbourDirections & DirectionFlag.Horizontal;
            // Side is allowed when the horizontal part of the neighbour flags includes Left or
            // Right, or is empty.
            Boolean canAttackFromSide = (directionFlag & DirectionFlag.Left) == DirectionFlag.Left || (directionFlag & DirectionFlag.Right) == DirectionFlag.Right || directionFlag == DirectionFlag.None;
            Boolean canAttackFromBack = (pawnNeighbourDirections & DirectionFlag.Down) != DirectionFlag.Down;
            Array trajectoryTypes = PresentationChoreographyController.AttackTrajectoryTypes;
            Single[] weights = new Single[trajectoryTypes.Length];
            for (Int32 i = 0; i < trajectoryTypes.Length; i++)
            {
                ChoreographyAttackTrajectory trajectoryType = (ChoreographyAttackTrajectory)trajectoryTypes.GetValue(i);
                Single weight = 0f;
                // When the forbidden set is every bit except this type's, the type gets weight 1
                // and the loop stops, leaving later entries at 0.
                if (~(Int32)forbiddenTypeFlag == (Int32)trajectoryType)
                {
                    weights[i] = 1f;
                    break;
                }
                if ((forbiddenTypeFlag & trajectoryType) != trajectoryType)
                {
                    switch (trajectoryType)
                    {
                        // The combined enum value gets no weight and is never picked.
                        case ChoreographyAttackTrajectory.Straight | ChoreographyAttackTrajectory.FrontThrough:
                            break;
                        case ChoreographyAttackTrajectory.Straight:
                            weight = ((defender.FormationRow == 0) ? Single.MaxValue : 0f);
                            break;
                        case ChoreographyAttackTrajectory.FrontThrough:
                            weight = ((defender.FormationRow > 0) ? this.FrontThroughAttackTrajectoryChance : 0f);
                            break;
                        case ChoreographyAttackTrajectory.Side:
                            weight = (canAttackFromSide ? this.SideAttackTrajectoryChance : 0f);
                            break;
                        case ChoreographyAttackTrajectory.Back:
                            weight = (canAttackFromBack ? this.BackAttackTrajectoryChance : 0f);
                            break;
                    }
                }
                weights[i] = weight;
            }
            Boolean[] usedTypes = new Boolean[trajectoryTypes.Length];
            DirectionFlag freeSideDirections = directionFlag;
            DirectionFlag freeBackDirections = directionFlag;
            List<AttackTrajectoryInfo> defenderTrajectoryInfos;
            if (fightData.AttackTrajectoryInfosByDefender.TryGetValue(defender, out defenderTrajectoryInfos))
            {
                for (Int32 j = 0; j < defenderTrajectoryInfos.Count; j++)
                {
                    AttackTrajectoryInfo attackTrajectoryInfo = defenderTrajectoryInfos[j];
                    for (Int32 k = 0; k < trajectoryTypes.Length; k++)
                    {
                        ChoreographyAttackTrajectory candidateType = (ChoreographyAttackTrajectory)trajectoryTypes.GetValue(k);
                        if (candidateType == attackTrajectoryInfo.Type && weights[k] > 0f)
                        {
                            DirectionFlag remainingDirections = DirectionFlag.None;
                            if (candidateType == ChoreographyAttackTrajectory.Side)
                            {
                                freeSideDirections &= ~attackTrajectoryInfo.SideDirection;
                                remainingDirections = freeSideDirections;
                            }
                            else if (candidateType == ChoreographyAttackTrajectory.Back)
                            {
                                freeBackDirections &= ~attackTrajectoryInfo.SideDirection;
                                remainingDirections = freeBackDirections;
                            }
                            Boolean isSideOrBack = candidateType == ChoreographyAttackTrajectory.Side || candidateType == ChoreographyAttackTrajectory.Back;
                            // A used Side or Back type is damped only when no free side of that
                            // kind remains, or when the used side is the only one left; non-side
                            // types are damped on first use. Epsilon keeps a damped type pickable
                            // as a last resort.
                            if (!isSideOrBack || (isSideOrBack && remainingDirections == DirectionFlag.None) || attackTrajectoryInfo.SideDirection == remainingDirections)
                            {
                                usedTypes[k] = true;
                                weights[k] = Single.Epsilon;
                            }
                        }
                    }
                }
            }

            Single totalWeight = 0f;
            for (Int32 l = 0; l < trajectoryTypes.Length; l++)
            {
                totalWeight += weights[l];
            }
            // With no positive weight, the pick falls back to Straight with a warning.
            if (totalWeight <= 0f)
            {
                Diagnostics.LogWarning(String.Format("Cannot find any valid attack trajectory type for {0} vs {1}", pair.AttackerPawn, pair.DefenderPawn));
                trajectoryInfo.Type = ChoreographyAttackTrajectory.Straight;
                return;
            }
            // For example, weights 0, 0.2, 0.3 and 0.5 sum to 1; a roll of 0.45 passes the running
            // sums 0, 0.2 and 0.5 and picks index 2.
            Single roll = RandomExtension.NextFloat(attacker.Random, 0f, totalWeight);
            Single cumulativeWeight = 0f;
            Int32 pickedIndex = -1;
            for (Int32 m = 0; m < weights.Length; m++)
            {
                cumulativeWeight += weights[m];
                // The cumulativeWeight > 0 check stops zero-weight leading entries from matching a roll of
                // exactly 0.
                if (cumulativeWeight > 0f && roll <= cumulativeWeight)
                {
                    pickedIndex = m;
                    break;
                }
            }
            trajectoryInfo.Type = (ChoreographyAttackTrajectory)trajectoryTypes.GetValue(pickedIndex);
            if (trajectoryInfo.Type == ChoreographyAttackTrajectory.Side || trajectoryInfo.Type == ChoreographyAttackTrajectory.Back)
            {
                pawnNeighbourDirections = ((trajectoryInfo.Type == ChoreographyAttackTrajectory.Back) ? freeBackDirections : freeSideDirections);
                // When both sides or neither remain free, the side is chosen by where the attacker
                // stands in the defender's local space: x of 0 or more gives Left, otherwise
                // Right.
                if (pawnNeighbourDirections == DirectionFlag.Horizontal || pawnNeighbourDirections == DirectionFlag.None)
                {
                    pawnNeighbourDirections = ((defender.Transform.InverseTransformPoint(attackerPosition).x >= 0f) ? DirectionFlag.Left : DirectionFlag.Right);
                }
                trajectoryInfo.SideDirection = pawnNeighbourDirections;
            }
        }

        /// <summary>
        /// Builds the path points for the chosen type, starting at attackerPosition. FrontThrough
        /// adds a breach point per blocking row. Side and Back add a bulge at the midpoint, and
        /// Back adds three more points that wrap behind the defender. A push-back point and the
        /// target follow, and real fights are then cut back to fight distance. It returns false
        /// only when a FrontThrough breach cannot be found.
        /// </summary>
        private Boolean ComputeAttackTrajectory(PresentationPawn attacker, Vector3 attackerPosition, Vector3 attackerUnitPosition, PresentationPawn defender, Vector3 defenderPosition, Vector3 defenderUnitPosition, ref Dictionary<Vector2Int, Byte> breachPointsByTime, ref AttackTrajectoryInfo trajectoryInfo)
        {
            Vector3 attackerCurrentPosition = attacker.Transform.position;
            Vector3 defenderCurrentPosition = defender.Transform.position;
            Presentation.PresentationWorldController.UnifyPositionCyclicity(attackerCurrentPosition, ref defenderCurrentPosition);
            Boolean isFight = !trajectoryInfo.Pair.IsFakePair;
            ChoreographyAttackTrajectory type = trajectoryInfo.Type;
            List<Vector3> path = new List<Vector3>();

            trajectoryInfo.AttackPath = path;
            // static attack
            path.Add(attackerPosition);
            if (type == ChoreographyAttackTrajectory.FrontThrough)
            {
                Int32 i = -1;
                Vector3 breachStartPosition = attackerPosition;
                // Vector3.zero serves as the 'no blocker' marker here and in CircumventPawn. The
                // walk goes on until the row before the target is reached and the last call found
                // no blocker.
                while (i < defender.FormationRow - 1 || breachStartPosition != Vector3.zero)
                {
                    Vector3 breachPointPosition;
                    if (!this.FindRowBreachPoint(attacker, breachStartPosition, defender, defenderCurrentPosition, ref i, ref breachPointsByTime, out breachPointPosition))
                    {
                        return false;
                    }

                    if (breachPointPosition != Vector3.zero)
                    {
                        path.Add(breachPointPosition);
                    }
                    breachStartPosition = breachPointPosition;
                }
            }
            else if (type == ChoreographyAttackTrajectory.Side || type == ChoreographyAttackTrajectory.Back)
            {
                // Right gives +1 and any other side -1; the sign scales every sideways offset of
                // Side and Back paths.
                Int32 sideSign = (trajectoryInfo.SideDirection == DirectionFlag.Right) ? 1 : -1;
                Int32 widestColumnOffset = 0;
                PresentationPawn outermostFrontPawn = defender;
                Int32 count = defender.PresentationUnit.Pawns.Count;
                for (Int32 j = 0; j < count; j++)
                {
                    PresentationPawn otherPawn = defender.PresentationUnit.Pawns[j];
                    if (otherPawn.FormationRow < defender.FormationRow)
                    {
                        Int32 columnOffset = defender.FormationColumn - otherPawn.FormationColumn;
                        Int32 columnDistance = Mathf.Abs(columnOffset);
                        // Among pawns in rows ahead of the defender, the one farthest along the
                        // chosen side by column sets how wide the curve must swing.
                        if (columnDistance > widestColumnOffset && Mathf.Sign((Single)columnOffset) == (Single)sideSign)
                        {
                            widestColumnOffset = columnDistance;
                            outermostFrontPawn = otherPawn;
                        }
                    }
                }
                Vector3 position = outermostFrontPawn.Transform.position;
                Presentation.PresentationWorldController.UnifyPositionCyclicity(attackerCurrentPosition, ref position);
                Vector3 unitDirection = (defenderUnitPosition - attackerUnitPosition).normalized;
                Single unitAngle = Vector3.Angle(Vector3.forward, unitDirection);
                // The attack direction rotated 90 degrees about up gives the sideways axis for the
                // bulge.
                Vector3 upVector = Matrix4x4.Rotate(Quaternion.Euler(90f * Vector3.up)) * (Vector4)unitDirection;
                Matrix4x4 unitRotation = Matrix4x4.Rotate(Quaternion.Euler(unitAngle * Vector3.up));
                // In the rotated frame, x is the lateral offset from the attacker tile; the bulge
                // must clear the gap between the attacker's and the outer pawn's offsets.
                Single attackerLateralOffset = (unitRotation * (Vector4)(attackerPosition - attackerUnitPosition)).x;
                Single lateralSpread = Mathf.Abs((unitRotation * (Vector4)(position - attackerUnitPosition)).x - attackerLateralOffset);
                Single max = this.AttackTrajectorySideCurvature + lateralSpread;
                Vector3 curvePoint = (attackerPosition + defenderPosition) / 2f;
                // The bulge sits at the midpoint, pushed sideways by curvature plus spread times a
                // random factor; for example, 1 plus 2 at 0.8 gives 2.4 units.
                curvePoint += upVector * (Single)sideSign * max * RandomExtension.NextFloat(attacker.Random, this.CurveAttackRandomMultiplier);
                path.Add(curvePoint);
                if (type == ChoreographyAttackTrajectory.Back)
                {
                    Int32 formationColumn = defender.FormationColumn;
                    PresentationPawn[][] pawnsGrid = defender.PresentationUnit.PawnsGrid;
                    Int32 rowLength = pawnsGrid[defender.FormationRow].Length;
                    // Walks the defender's row from its column toward the chosen side and keeps
                    // the last occupied column, widening the back wrap by the columns between.
                    for (Int32 k = defender.FormationColumn; k >= 0 && k < rowLength; k += sideSign)
                    {
                        if (pawnsGrid[defender.FormationRow][k] != null)
                        {
                            formationColumn = k;
                        }
                    }
                    max += Mathf.Abs(defender.FormationColumn - formationColumn);
                    Vector3 sideOffset = upVector * (Single)sideSign * max * RandomExtension.NextFloat(attacker.Random, this.CurveAttackRandomMultiplier);
                    Vector3 backOffset = unitDirection * this.AttackTrajectoryBackCurvature * RandomExtension.NextFloat(attacker.Random, this.CurveAttackRandomMultiplier) * attacker.HalfRadius;
                    path.Add(defenderPosition + sideOffset);
                    path.Add(defenderPosition + sideOffset + backOffset);
                    // The last wrap point sits behind the defender and a collider radius to the
                    // near side, so the final leg comes in from behind.
                    path.Add(defenderPosition + backOffset - upVector * (Single)sideSign * defender.SphereCollider.radius);
                }
            }

            // A push-back point is added only when the defender's planned position differs from
            // where it stands now, the path is not Back, and the attacker is farther than the
            // push-back distance.
            if (type != ChoreographyAttackTrajectory.Back && defenderPosition != defenderCurrentPosition && Vector3.Distance(attackerPosition, defenderPosition) > FaceOffPushBackDistanceFight)
            {
                Vector3 pushBackDirection = PawnHelper.Flatten(defenderPosition - defenderCurrentPosition).normalized;
                path.Add(defenderPosition + pushBackDirection * FaceOffPushBackDistanceFight);
            }
            path.Add(defenderPosition);
            if (isFight)
            {
                Single fightDistance = this.GetFightDistance(attacker, defender, false, false);
                this.CutPathUntilDistanceTo(defenderPosition, fightDistance, ref path, 0.05f);
            }

            return true;
        }

        /// <summary>
        /// Casts from attackerPosition to the target against defender pawns in rows beyond
        /// reachableRow. The blocker in the nearest row wins, with ties going to the one closest to
        /// the target. No blocker sets reachableRow to the target's row, returns a zero point and
        /// reports success. A blocker advances reachableRow and asks CircumventPawn for a way past
        /// it, failing when none exists.
        /// </summary>
        private Boolean FindRowBreachPoint(PresentationPawn attacker, Vector3 attackerPosition, PresentationPawn target, Vector3 targetPosition, ref Int32 reachableRow, ref Dictionary<Vector2Int, Byte> breachPointsByTime, out Vector3 breachPoint)
        {
            Vector3 position = attacker.Transform.position;
            PresentationUnit presentationUnit = target.PresentationUnit;
            Int32 nearestRow = target.FormationRow;
            Vector3 direction = targetPosition - attackerPosition;
            Ray ray = new Ray(attackerPosition, direction);
            Single magnitude = direction.magnitude;
            PresentationPawn blockingPawn = null;
            Single nearestDistance = Single.MaxValue;
            Int32 count = presentationUnit.Pawns.Count;
            for (Int32 i = 0; i < count; i++)
            {
                PresentationPawn candidate = presentationUnit.Pawns[i];
                RaycastHit raycastHit;
                if (candidate != null && candidate != target && candidate.FormationRow > reachableRow && candidate.SphereCollider != null && candidate.SphereCollider.Raycast(ray, out raycastHit, magnitude))
                {
                    Vector3 candidatePosition = candidate.Transform.position;
                    Presentation.PresentationWorldController.UnifyPositionCyclicity(position, ref candidatePosition);
                    Single candidateDistance = Vector3.Distance(candidatePosition, targetPosition);
                    if (candidate.FormationRow < nearestRow || (candidate.FormationRow == nearestRow && candidateDistance < nearestDistance))
                    {
                        blockingPawn = candidate;
                        nearestRow = blockingPawn.FormationRow;
                        nearestDistance = candidateDistance;
                    }
                }
            }
            if (blockingPawn == null)
            {
                reachableRow = target.FormationRow;
                breachPoint = Vector3.zero;
            }
            else
            {
                reachableRow = blockingPawn.FormationRow;
                breachPoint = this.CircumventPawn(attacker, attackerPosition, blockingPawn, targetPosition, ref breachPointsByTime);
                if (breachPoint == Vector3.zero)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Searches the obstacle's row in half-column steps, both ways: even values are pawn slots,
        /// usable when empty; odd values are gaps, usable when the neighbours are at least half the
        /// attacker's radius apart; the row ends use a point half a radius past the edge slot. The
        /// cheapest point by mean distance to target and start wins and is reserved for this pair
        /// of rows.
        /// </summary>
        private Vector3 CircumventPawn(PresentationPawn attacker, Vector3 attackerPosition, PresentationPawn defenderObstacle, Vector3 targetPosition, ref Dictionary<Vector2Int, Byte> breachPointsByTime)
        {
            Vector3 position = attacker.Transform.position;
            Transform transform = attacker.PresentationUnit.Formation.Transform;
            Single halfRadius = attacker.HalfRadius;
            Int32 formationRow = defenderObstacle.FormationRow;
            PresentationPawn[] obstacleRowPawns = defenderObstacle.PresentationUnit.PawnsGrid[formationRow];
            // The reservation bit is attacker row plus obstacle row, so attacker row 1 against
            // obstacle row 2 uses bit 3, mask 8.
            Byte rowPairMask = (Byte)(1 << attacker.FormationRow + defenderObstacle.FormationRow);
            Vector3 bestBreachPoint = Vector3.zero;
            Single bestCost = 0f;
            Int32 bestHalfColumn = 0;
            for (Int32 i = 0; i < 2; i++)
            {
                Boolean reachedRowEnd = false;
                Int32 walkStep = (i == 0) ? 1 : -1;
                // Obstacle column 3 starts the walk at half-column 7 going right and 5 going left,
                // skipping the obstacle's own slot.
                Int32 halfColumn = defenderObstacle.FormationColumn * 2 + walkStep;
                while (!reachedRowEnd)
                {
                    Boolean isGap = halfColumn % 2 != 0;
                    // Adding i before halving makes leftward gaps name their right-hand slot, so
                    // gap 5 going left pairs slot 3 with slot 2.
                    Int32 slotColumn = (Int32)((halfColumn + i) / 2f);
                    reachedRowEnd = (halfColumn == -1 || halfColumn == obstacleRowPawns.Length * 2 - 1);
                    Vector2Int key = new Vector2Int(formationRow, halfColumn);
                    Byte usedMask;
                    // A spot already carrying this row-pair bit is skipped, so two attackers from
                    // the same rows do not share a gap.
                    if (!breachPointsByTime.TryGetValue(key, out usedMask) || (usedMask & rowPairMask) != rowPairMask)
                    {
                        Vector3 candidatePoint = Vector3.zero;
                        Vector3 defenderPosition = this.GetDefenderPosition(obstacleRowPawns, defenderObstacle, slotColumn, formationRow);
                        Presentation.PresentationWorldController.UnifyPositionCyclicity(position, ref defenderPosition);
                        if (!isGap)
                        {
                            if (obstacleRowPawns[slotColumn] == null)
                            {
                                candidatePoint = defenderPosition;
                            }
                        }
                        else if (!reachedRowEnd)
                        {
                            Vector3 nextDefenderPosition = this.GetDefenderPosition(obstacleRowPawns, defenderObstacle, slotColumn + walkStep, formationRow);
                            Presentation.PresentationWorldController.UnifyPositionCyclicity(position, ref nextDefenderPosition);
                            if (Vector3.Distance(defenderPosition, nextDefenderPosition) >= halfRadius)
                            {
                                candidatePoint = (defenderPosition + nextDefenderPosition) / 2f;
                            }
                        }
                        else
                        {
                            // At a row end the point is moved half a radius along the formation's
                            // right axis, with sign opposite to the walk step.
                            candidatePoint = defenderPosition + transform.right * halfRadius * (Single)(-walkStep);
                        }
                        if (candidatePoint != Vector3.zero)
                        {
                            Single cost = (Vector3.Distance(candidatePoint, targetPosition) + Vector3.Distance(candidatePoint, attackerPosition)) / 2f;
                            if (bestBreachPoint == Vector3.zero || cost < bestCost)
                            {
                                bestBreachPoint = candidatePoint;
                                bestCost = cost;
                                bestHalfColumn = halfColumn;
                            }
                        }
                    }
                    halfColumn += walkStep;
                }
            }
            if (bestBreachPoint != Vector3.zero)
            {
                Vector2Int bestKey = new Vector2Int(formationRow, bestHalfColumn);
                if (!breachPointsByTime.ContainsKey(bestKey))
                {
                    breachPointsByTime.Add(bestKey, 0);
                }
                breachPointsByTime[bestKey] |= rowPairMask;
            }
            return bestBreachPoint;
        }

        /// <summary>
        /// Returns the occupying pawn's position, or the formation dummy of an empty slot.
        /// </summary>
        private Vector3 GetDefenderPosition(PresentationPawn[] defenderUnitRow, PresentationPawn defender, Int32 columnIndex, Int32 defenderRow)
        {
            if (defenderUnitRow[columnIndex] != null)
            {
                return defenderUnitRow[columnIndex].Transform.position;
            }
            Cyrotor.Mercury.Data.PresentationUnitFormationDummy dummyAtCoordinate = defender.PresentationUnit.GetDummyAtCoordinate(defenderRow, columnIndex);
            return dummyAtCoordinate.Transform.position;
        }
        #endregion

        #region Sound
        /// <summary>
        /// Reads the normalised time of the first FireProjectile alteration event for each prepared
        /// attack state. A simple attack reads hash indices 2 and 3, or 2 to 5 with the alt
        /// variants, into four slots; otherwise indices 0 and 1 into two. Slots not read stay 0, so
        /// a simple attack without alt has zeros in its last two. Missing data returns all zeros,
        /// and a state without the event gets 0 and an error.
        /// </summary>
        public static Single[] ExtractProjectileTimes(MecanimEventData mecanimEventData, Boolean isSimpleAttack, Boolean canUseAlt)
        {
            Int32 endIndex;
            Int32 startIndex;
            Single[] projectileTimes;
            if (isSimpleAttack)
            {
                endIndex = ((!canUseAlt) ? 4 : 6);
                startIndex = 2;
                projectileTimes = new Single[4];
            }
            else
            {
                endIndex = 2;
                startIndex = 0;
                projectileTimes = new Single[2];
            }
            if (mecanimEventData == null)
            {
                return projectileTimes;
            }
            Int32 entryCount = mecanimEventData.Data.Length;
            Int32 slotIndex = 0;
            for (Int32 i = startIndex; i < endIndex; i++)
            {
                Int32 stateNameHash = PresentationChoreographyController.PreparedAttackStateNames[i];
                Single projectileTime = -1f;
                for (Int32 j = 0; j < entryCount; j++)
                {
                    MecanimEventData.MecanimEntry mecanimEntry = mecanimEventData.Data[j];
                    if (mecanimEntry.NameHash == stateNameHash)
                    {
                        Int32 eventIndex = 0;
                        Int32 length = mecanimEntry.Events.Length;
                        while (eventIndex < length)
                        {
                            MecanimEvent mecanimEvent = mecanimEntry.Events[eventIndex];
                            if ((mecanimEvent.TypeFlags & MecanimEvent.EventFlags.Alteration) != MecanimEvent.EventFlags.None && mecanimEvent.Alteration.AlterationType == MecanimEvent.AlterationType.FireProjectile)
                            {
                                projectileTime = mecanimEvent.NormalizedTime;
                                break;
                            }
                            eventIndex++;
                        }
                        break;
                    }
                }
                if (projectileTime == -1f)
                {
                    projectileTime = 0f;
                    Diagnostics.LogError("'" + mecanimEventData.name + "' is missing a FireProjectile event for state '" + PresentationChoreographyController.GetPreparedAttackStateName(i) + "'.");
                }
                projectileTimes[slotIndex] = projectileTime;
                slotIndex++;
            }
            return projectileTimes;
        }

        /// <summary>
        /// Returns the slot in ExtractProjectileTimes' array. For simple attacks, plain is 0,
        /// pending 1, alt 2 and alt pending 3, which are hash indices 2 to 5; for loop attacks, 0
        /// or 1.
        /// </summary>
        public static Int32 GetPreparedAttackStateIndex(Boolean isSimpleAttack, Boolean isPending, Boolean isAlt)
        {
            if (!isSimpleAttack)
            {
                return (!isPending) ? 0 : 1;
            }
            if (!isPending)
            {
                return (!isAlt) ? 0 : 2;
            }
            return (!isAlt) ? 1 : 3;
        }

        /// <summary>
        /// Labels hash indices 0 to 5 for error messages only, and returns null beyond them.
        /// </summary>
        private static String GetPreparedAttackStateName(Int32 stateIndex)
        {
            switch (stateIndex)
            {
                case 0:
                    return "Attack Loop";
                case 1:
                    return "Attack Loop Pending";
                case 2:
                    return "Simple Attack";
                case 3:
                    return "Simple Attack Pending";
                case 4:
                    return "Simple Attack Alt";
                case 5:
                    return "Simple Attack Alt Pending";
                default:
                    return null;
            }
        }
        #endregion
        #region Ranged

        /// <summary>
        /// Outside health-ratio mode, a ranged fight that would cost the attacker pawns is logged
        /// as an error, and the sequence is still built. Only ranged sub-pawns of the attacker
        /// fight. Both units wait and prepare, the attacker fights, and the post-fight action runs
        /// with scope None.
        /// </summary>
        private void CreateActionsForRangedFightSequence(ref FightSequence fightSequence)
        {
            if (!BattleDebug.UseHealthRatio && fightSequence.AttackerPawnsToKill != 0)
            {
                Diagnostics.LogError($"{fightSequence.AttackerBattleUnit} vs {fightSequence.DefenderBattleUnit} ({fightSequence.AttackerPawnsToKill} vs {fightSequence.DefenderPawnsToKill})");
            }
            PresentationUnit presentationUnit = fightSequence.AttackerBattleUnit.PresentationUnit;
            PresentationUnit defenderUnit = fightSequence.DefenderBattleUnit.PresentationUnit;
            if (PresentationChoreographyAction.VerboseLog)
            {
                WorldPosition worldPosition = ((presentationUnit.CurrentMovementPath.StepCount <= 0) ? presentationUnit.WorldPosition : new WorldPosition(presentationUnit.CurrentMovementPath.Steps[presentationUnit.CurrentMovementPath.StepCount - 1].TileIndex));
            }

            // Same compatibility because ranged but different because no chain
            fightSequence.AttackerBattleUnit.FilterFighterSubPawns(ChoreographyCompatibilityFlag.RangeOnly);
            this.CreateAction<UnitActionWaitForPawnsAvailability>(ref fightSequence, ActionScope.Both, true);
            this.CreateAction<UnitActionPrepareRangedChoreography>(ref fightSequence, ActionScope.Both, true);
            this.CreateAction<UnitActionRangedFightSequence>(ref fightSequence, ActionScope.Attacker, true);
            this.CreateAction<UnitActionRangedPostFightSequence>(ref fightSequence, ActionScope.None, true);
        }
        #endregion
        #region District
        /// <summary>
        /// Targets a district tile rather than a unit: each attacker pawn gets a ranged sequence
        /// aimed at that position, recorded in RangedFightSequencesByPawn. The attacker then waits
        /// for its pawns, prepares, triggers the attack and waits until idle. Sub-pawns are
        /// filtered for ranged or melee use by the unit's kind.
        /// </summary>
        private void CreateActionsForDistrictFightSequence(ref FightSequence fightSequence)
        {
            PresentationUnit presentationUnit = fightSequence.AttackerBattleUnit.PresentationUnit;
            WorldPosition targetDistrictPosition = fightSequence.TargetDistrictPosition;
            ChoreographyCompatibilityFlag choreographyCompatibilityFlag = ((fightSequence.AttackerBattleUnit.IsRangedUnit()) ? ChoreographyCompatibilityFlag.RangeOnly : ChoreographyCompatibilityFlag.MeleeOnly);
            fightSequence.AttackerBattleUnit.FilterFighterSubPawns(choreographyCompatibilityFlag);
            Int32 count = presentationUnit.Pawns.Count;
            for (Int32 i = 0; i < count; i++)
            {
                PresentationPawn presentationPawn = presentationUnit.Pawns[i];
                PawnRangedFightSequence pawnRangedFightSequence = new PawnRangedFightSequence(presentationPawn, targetDistrictPosition, true, false, 0f);
                this.RangedFightSequencesByPawn.Add(presentationPawn, pawnRangedFightSequence);
            }
            this.CreateAction<UnitActionWaitForPawnsAvailability>(ref fightSequence, ActionScope.Attacker, true);
            this.CreateAction<UnitActionPrepareRangedChoreography>(ref fightSequence, ActionScope.Attacker, true);
            this.CreateAction<UnitActionTriggerAttack>(ref fightSequence, ActionScope.Attacker, true);
            this.CreateAction<UnitActionWaitIdle>(ref fightSequence, ActionScope.Attacker, true);
        }
        #endregion

        #region Controller lifecycle
        /// <summary>
        /// Order matters: the dictionaries and animation hash tables exist before the instance is
        /// registered, so static helpers reached through it find them. Air-strike formation
        /// references are resolved last, one for one into AirStrikeFormations.
        /// </summary>
        public override IEnumerator DoStart()
        {
            this.OnPresentationControllerStarting();
            this.presentationUnitsFightDatas = new Dictionary<SimulationEntityGUID, PresentationUnitsFightData>();
            this.presentationChoreographyActions = new Dictionary<SimulationEntityGUID, PresentationChoreographyActionContainer>();
            PresentationChoreographyController.GenerateAttackStateName();
            PresentationChoreographyController.UpdatePawnDefinition();
            Presentation.PresentationChoreographyController = this;
            this.OnPresentationControllerStarted();
            Int32 count = this.AirStrikePresentationFormationDefinitions.Length;
            Array.Resize<Cyrotor.Mercury.Data.PresentationFormationDefinition>(ref this.AirStrikeFormations, count);
            for (Int32 i = 0; i < count; i++)
            {
                Cyrotor.Framework.DatatableElementReference formationReference = this.AirStrikePresentationFormationDefinitions[i];
                formationReference.InitializeStaticStrings();
                Cyrotor.Mercury.Data.PresentationFormationDefinition formationDefinition = formationReference.GetDatatableElement<Cyrotor.Mercury.Data.PresentationFormationDefinition>();
                this.AirStrikeFormations[i] = formationDefinition;
            }
            yield break;
        }

        /// <summary>
        /// Nulls every collection, so methods that touch them need a new DoStart. Among the
        /// material lookups, only GetMaterialAudioSwitchesFromAttacker guards against the null pair
        /// list.
        /// </summary>
        public override IEnumerator DoShutdown()
        {
            this.presentationUnitsFightDatas = null;
            this.presentationChoreographyActions = null;
            this.presentationChoreographiesToRemove = null;
            this.battlingPairsForMaterials = null;
            this.workingPoints = null;
            this.workingCurvedPoints = null;
            this.AirStrikeFormations = null;
            Presentation.PresentationChoreographyController = null;
            this.OnPresentationControllerShutdown();
            yield break;
        }

        public void Synchronize()
        {
        }

        /// <summary>
        /// Reads the registered instance's fight data. Only fights whose attacker belongs to the
        /// given battle are dumped, and entries with no battle are skipped.
        /// </summary>
        public void DumpFightDatas(StringBuilder strBuilder, SimulationEntityGUID battleGUID)
        {
            foreach (KeyValuePair<SimulationEntityGUID, PresentationUnitsFightData> pair in Presentation.PresentationChoreographyController.presentationUnitsFightDatas)
            {
                PresentationUnitsFightData presentationUnitsFightData = pair.Value;
                if (presentationUnitsFightData != null)
                {
                    SimulationEntityGUID? fightBattleGUID = presentationUnitsFightData.AttackerBattleUnit?.PresentationBattle?.BattleGuid;
                    if (fightBattleGUID.HasValue && fightBattleGUID.Value == battleGUID)
                    {
                        presentationUnitsFightData.Dump(strBuilder);
                    }
                }
            }
        }

        /// <summary>
        /// Dictionary.Add throws when the attacker already has fight data, so a previous fight must
        /// be released first.
        /// </summary>
        public void AddFightData(SimulationEntityGUID attackerGUID, PresentationUnitsFightData fightData)
        {
            this.presentationUnitsFightDatas.Add(attackerGUID, fightData);
        }

        /// <summary>
        /// Collects matching fight data first and releases it afterwards, because ReleaseFight
        /// removes from the dictionary being enumerated. Attackers with no battle are released too.
        /// </summary>
        public void ReleaseFights(SimulationEntityGUID battleGUID)
        {
            foreach (KeyValuePair<SimulationEntityGUID, PresentationUnitsFightData> pair in this.presentationUnitsFightDatas)
            {
                PresentationUnitsFightData presentationUnitsFightData = pair.Value;
                if (presentationUnitsFightData != null && presentationUnitsFightData.AttackerBattleUnit != null)
                {
                    if (presentationUnitsFightData.AttackerBattleUnit.PresentationBattle == null || presentationUnitsFightData.AttackerBattleUnit.PresentationBattle.BattleGuid == battleGUID)
                    {
                        this.fightDataToRelease.Add(presentationUnitsFightData);
                    }
                }
            }

            Int32 count = this.fightDataToRelease.Count;
            for (Int32 i = 0; i < count; i++)
            {
                PresentationUnitsFightData presentationUnitsFightData = this.fightDataToRelease[i];
                this.ReleaseFight((SimulationEntityGUID)presentationUnitsFightData.AttackerBattleUnit.SimulationEntityGuid);
            }
            this.fightDataToRelease.Clear();
        }

        /// <summary>
        /// Releases the attacker's fight data, then drops only the first queued sequence for that
        /// attacker. The drop raises the execution event with false, dequeues the unit's
        /// battle-order index and ends that battle order.
        /// </summary>
        public void ReleaseFight(SimulationEntityGUID attackerGUID)
        {
            PresentationUnitsFightData presentationUnitsFightData;
            if (this.presentationUnitsFightDatas.TryGetValue(attackerGUID, out presentationUnitsFightData))
            {
                presentationUnitsFightData.Release();
                this.presentationUnitsFightDatas.Remove(attackerGUID);
            }

            for (Int32 i = 0; i < this.fightSequences.Count; i++)
            {
                if ((SimulationEntityGUID)this.fightSequences[i].AttackerGUID == attackerGUID)
                {
                    PresentationBattleUnit attackerBattleUnit = this.fightSequences[i].AttackerBattleUnit;
                    PresentationBattleUnit defenderBattleUnit = this.fightSequences[i].DefenderBattleUnit;
                    this.UnitFightSequenceExecution?.Invoke(attackerBattleUnit, defenderBattleUnit, false);
                    PresentationBattle battle = this.fightSequences[i].Battle;
                    Int32 battleOrderIndex = this.fightSequences[i].BattleOrderIndex;
                    if (attackerBattleUnit != null)
                    {
                        attackerBattleUnit.DequeueBattleOrderIndex();
                    }
                    battle.OnBattleOrderEnded(battleOrderIndex);
                    this.fightSequences.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Forces every sequence of a battle to finish at once. The attacker is teleported to its
        /// destination, both units' pawns are released and the pawn count is rebuilt when health
        /// remains, and the completion handler then runs. The completion path removes a sequence
        /// for this attacker, which is why the loop runs backward.
        /// </summary>
        public void CleanFight(SimulationEntityGUID battleGUID)
        {
            for (Int32 i = this.fightSequences.Count - 1; i >= 0; i--)
            {
                if (this.fightSequences[i].Battle.BattleGuid != battleGUID)
                {
                    continue;
                }

                PresentationBattleUnit attackerBattleUnit = this.fightSequences[i].AttackerBattleUnit;
                if (attackerBattleUnit != null)
                {
                    PresentationUnit attackerUnit = attackerBattleUnit.PresentationUnit;
                    if (attackerUnit != null)
                    {
                        WorldPosition currentDestination = attackerUnit.GetCurrentDestination();
                        if (currentDestination != attackerUnit.WorldPosition)
                        {
                            attackerBattleUnit.TeleportToPosition(currentDestination);
                        }
                        // pawnCount only decides whether UpdatePawnsCount runs: a health ratio of
                        // 0.45 with 12 dummies gives 6, while zero health gives 0 and leaves the
                        // unit without pawns.
                        Int32 pawnCount = Mathf.CeilToInt(attackerBattleUnit.GetHealthRatio() * attackerUnit.Formation.DummyCount);
                        Int32 count = attackerUnit.Pawns.Count;
                        for (Int32 j = 0; j < count; j++)
                        {
                            attackerUnit.Pawns[j].Release();
                        }
                        attackerUnit.Pawns.Clear();
                        if (pawnCount > 0)
                        {
                            attackerUnit.UpdatePawnsCount();
                        }
                    }
                }

                PresentationBattleUnit defenderBattleUnit = this.fightSequences[i].DefenderBattleUnit;
                if (defenderBattleUnit != null)
                {
                    PresentationUnit defenderUnit = defenderBattleUnit.PresentationUnit;
                    if (defenderUnit != null)
                    {
                        Int32 pawnCount = Mathf.CeilToInt(defenderBattleUnit.GetHealthRatio() * defenderUnit.Formation.DummyCount);
                        Int32 count = defenderUnit.Pawns.Count;
                        for (Int32 j = 0; j < count; j++)
                        {
                            defenderUnit.Pawns[j].Release();
                        }
                        defenderUnit.Pawns.Clear();
                        if (pawnCount > 0)
                        {
                            defenderUnit.UpdatePawnsCount();
                        }
                    }
                }

                this.OnChoreographyActionsCompleted(this.fightSequences[i]);
            }
        }

        /// <summary>
        /// True while any sequence of the battle is queued or running.
        /// </summary>
        public Boolean IsFightSequenceInProgress(SimulationEntityGUID battleGUID)
        {
            for (Int32 i = this.fightSequences.Count - 1; i >= 0; i--)
            {
                if (this.fightSequences[i].Battle.BattleGuid == battleGUID)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Fires at most once per fight data. A missing unit contributes GUID value 0, and the
        /// overload below sends the forced event when the attacker GUID is not valid.
        /// </summary>
        public void OnUISynchronizationPointReached(PresentationUnitsFightData fightData)
        {
            if (fightData.HasUISynchronizationPointBeenReached)
            {
                return;
            }
            fightData.HasUISynchronizationPointBeenReached = true;
            PresentationBattleUnit attackerBattleUnit = fightData.AttackerBattleUnit;
            SimulationEntityGUID attackerGUID = (SimulationEntityGUID)(attackerBattleUnit?.SimulationEntityGuid ?? 0UL);
            PresentationBattleUnit defenderBattleUnit = fightData.DefenderBattleUnit;
            SimulationEntityGUID defenderGUID = (SimulationEntityGUID)(defenderBattleUnit?.SimulationEntityGuid ?? 0UL);
            this.OnUISynchronizationPointReached(attackerGUID, defenderGUID);
        }

        public void OnUISynchronizationPointReached(SimulationEntityGUID attackerGUID, SimulationEntityGUID defenderGUID)
        {
            if (attackerGUID.IsValid)
            {
                this.UISynchronizationPointReached?.Invoke(attackerGUID, defenderGUID);
                return;
            }
            this.ForceUISynchronizationPointReached?.Invoke(defenderGUID);
        }

        /// <summary>
        /// Hands the pawn's per-frame update to this controller until the pawn is unloaded or null.
        /// </summary>
        public void RegisterDyingPawn(PresentationPawn presentationPawn)
        {
            this.dyingPawns.Add(presentationPawn);
        }

        /// <summary>
        /// Per-frame order: tick containers and apply deferred removals, toggle debug drawing,
        /// start waiting sequences, turn idle pawns, and update dying pawns. An exception from any
        /// step is logged and skips the remaining steps for this frame only.
        /// </summary>
        internal override void OnUpdate()
        {
            if (this.status != PresentationController.PresentationControllerStatusEnum.Started)
            {
                return;
            }
            try
            {
                this.UpdateActionContainers();
                this.UpdateDebug();
                this.UpdateFightSequencesWaitingToStart();
                this.UpdateAvailablePawnsLookAt();
                // Reverse iteration lets pawns that are null or unloaded be removed in place.
                for (Int32 i = this.dyingPawns.Count - 1; i >= 0; i--)
                {
                    PresentationPawn presentationPawn = this.dyingPawns[i];
                    if (presentationPawn != null && presentationPawn.IsLoaded)
                    {
                        presentationPawn.OnUpdate();
                    }
                    else
                    {
                        this.dyingPawns.RemoveAt(i);
                    }
                }
            }
            catch (Exception exception)
            {
                Diagnostics.LogException(exception, 0);
            }
        }

        internal override void OnLateUpdate()
        {
            if (this.status != PresentationController.PresentationControllerStatusEnum.Started)
            {
                return;
            }
            // Only null entries are pruned here; an unloaded pawn still gets OnLateUpdate until
            // the next OnUpdate removes it.
            for (Int32 i = this.dyingPawns.Count - 1; i >= 0; i--)
            {
                PresentationPawn presentationPawn = this.dyingPawns[i];
                if (presentationPawn == null)
                {
                    this.dyingPawns.RemoveAt(i);
                }
                else
                {
                    presentationPawn.OnLateUpdate();
                }
            }
        }

        /// <summary>
        /// Fills the shared static state-name lookup only when serialized data exists and no
        /// earlier instance has filled it.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            if (this.AnimatorStatesNameByHash != null && this.AnimatorStatesNameByHash.Length != 0 && AnimationVariableNames.AnimatorStatesNameByHash == null)
            {
                AnimationVariableNames.AnimatorStatesNameByHash = this.LoadAnimatorStatesNameByHash();
            }
        }
        #endregion

        /// <summary>
        /// Numeric values are copied into ParticleGPUData.TextureIndex, so they must match the
        /// debug texture slots; they are not in declaration order.
        /// </summary>
        private enum ParticleDebugShape
        {
            None = 0,
            Repere = 1,
            CircleXY = 2,
            CircleYZ = 7,
            RectangleXY = 3,
            RectangleYZ = 6,
            Segment = 4,
            HalfCircleXY = 5,
            HalfCircleYZ = 8,
            Triangle = 9,
            Quad = 10,
        }
    }
}

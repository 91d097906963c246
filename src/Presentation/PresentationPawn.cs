/*
 * Drives one pawn of a presentation unit. A pawn is a set of sub pawns, each with its own
 * animator, that are moved, turned and animated together through twelve animation state machines,
 * and OnUpdate ticks all of them every frame. InstantiatePawn builds the sub pawns and calls
 * Initialize, which registers them, combines their capabilities, places the pawn on its formation
 * dummy and creates the state machines; Release undoes all of this and destroys the object.
 * Requests such as facing an enemy, protecting, tile movement or waiting for an animation state
 * are stored in fields or lists and finished later from OnUpdate, and PawnActionComplete callbacks
 * report when they end. The meta state and the fighting sub state are chosen from the unit, the
 * formation and the current fight sequence. While recording is on, animator parameter changes go
 * into a newest-first debug timeline.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Asset;
using Cyrotor.Graphics.Fx;
using Cyrotor.Hexagon;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Animation;
using Cyrotor.Mercury.Audio;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.Terrain.Extensions;
using Cyrotor.Serialization;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
	public class PresentationPawn : Cyrotor.Framework.Behaviour, IAlterationImpactInfoProvider, IEmpireInfoProvider, IAlterationFireProjectileInfoProvider
	{
		/// <summary>
		/// Pending tile-based move. DoMoveAlongTiles stores it in moveAlongTilesWaiting, and it
		/// waits there until StartMoveAlongTilesIfPossible can turn it into a smooth point path.
		/// </summary>
		public struct MoveAlongTiles
		{
			/// <summary>
			/// Default value: its movement data is null, which is how IsMoving and OnUpdate tell
			/// that no tile move is queued. Its FinalFormationAngle is 0, not the int.MaxValue that
			/// Clear leaves.
			/// </summary>
			public static readonly PresentationPawn.MoveAlongTiles Empty = default(PresentationPawn.MoveAlongTiles);

			public PresentationUnitMovementData[] PresentationUnitMovementData;

			public UnitMovementType MovementType;

			public int FinalFormationAngle;

			public bool AdditionalDelayPerRow;

			/// <summary>
			/// Index of the first movement data entry that ComputeSmoothPoints turns into a path
			/// point. The constructor sets it to 0, so every tile is used.
			/// </summary>
			public int StartingIndex;

			public MoveAlongTiles(PresentationUnitMovementData[] presentationUnitMovementData, UnitMovementType movementType, int finalFormationAngle, bool additionalDelayPerRow)
			{
				PresentationUnitMovementData = presentationUnitMovementData;
				MovementType = movementType;
				FinalFormationAngle = finalFormationAngle;
				AdditionalDelayPerRow = additionalDelayPerRow;
				StartingIndex = 0;
			}

			/// <summary>
			/// Resets the request once it has been started, so OnUpdate stops retrying it.
			/// MovementType is left as it was. FinalFormationAngle goes back to int.MaxValue, which
			/// ComputeFinalMovementAngle reads as "use the last tile's end angle".
			/// </summary>
			public void Clear()
			{
				StartingIndex = 0;
				PresentationUnitMovementData = null;
				FinalFormationAngle = int.MaxValue;
				AdditionalDelayPerRow = false;
			}
		}

		/// <summary>
		/// Point-path move handed to MovementFSM.Start through DoMoveAlongPoints. The three public
		/// constructors all chain into the private one, which sets the defaults for every field
		/// they don't take.
		/// </summary>
		public struct MoveAlongPoints
		{
			public List<Vector3> SmoothPoints;

			public UnitMovementType MovementType;

			public float SpeedPercentage;

			public bool UseDelay;

			public bool AdditionalDelayPerRow;

			public int FinalAngle;

			public Transform FinalLookAtTarget;

			public bool UseDummyAngle;

			public bool ForceMovement;

			public bool IsFaceOff;

			/// <summary>
			/// Scales the minimum path length below which DoMoveAlongPoints rotates the pawn
			/// instead of moving it; 0 turns that check off.
			/// </summary>
			public float MinDistanceMovementMultiplier;

			public bool ForceFlatten;

			public bool ForceFastSteps;

			public float ForceDelay;

			public bool ForbidDeceleration;

			/// <summary>
			/// Angle tolerance passed to the rotations that DoRotateInsteadOfMovement starts. The
			/// private constructor sets it to 5.
			/// </summary>
			public float Epsilon;

			public bool ForbidLocomotionFreeEvents;

			/// <summary>
			/// Movement-type overload. The speed percentage stays 0, so GetMetaStateForMovement
			/// decides from the movement type alone.
			/// </summary>
			public MoveAlongPoints(List<Vector3> smoothPoints, UnitMovementType movementType, bool useDelay, bool additionalDelayPerRow, bool forceMovement, bool useDummyAngle, Transform finalLookAtTarget = null, int finalFormationAngle = int.MaxValue)
				: this(smoothPoints, movementType, 0f, useDelay, additionalDelayPerRow, forceMovement, useDummyAngle, finalLookAtTarget, finalFormationAngle)
			{
			}

			/// <summary>
			/// Speed overload. The movement type is fixed to Idle, and any positive speed makes
			/// GetMetaStateForMovement pick Peace.
			/// </summary>
			public MoveAlongPoints(List<Vector3> smoothPoints, float speedMultiplier, bool useDelay, bool additionalDelayPerRow, bool forceMovement, bool useDummyAngle, Transform finalLookAtTarget = null, int finalFormationAngle = int.MaxValue)
				: this(smoothPoints, UnitMovementType.Idle, speedMultiplier, useDelay, additionalDelayPerRow, forceMovement, useDummyAngle, finalLookAtTarget, finalFormationAngle)
			{
			}

			/// <summary>
			/// The private constructor runs first, then its Idle and 0 defaults for MovementType
			/// and SpeedPercentage are overwritten with the values given here.
			/// </summary>
			public MoveAlongPoints(List<Vector3> smoothPoints, UnitMovementType movementType, float speedPercentage, bool useDelay, bool additionalDelayPerRow, bool forceMovement, bool useDummyAngle, Transform finalLookAtTarget = null, int finalFormationAngle = int.MaxValue)
				: this(smoothPoints, useDelay, additionalDelayPerRow, forceMovement, useDummyAngle, finalLookAtTarget, finalFormationAngle)
			{
				MovementType = movementType;
				SpeedPercentage = speedPercentage;
			}

			/// <summary>
			/// Sets every field. Those the public constructors don't take get fixed defaults:
			/// Epsilon 5, ForceFlatten true, MinDistanceMovementMultiplier 1, and the rest false or
			/// 0. A finalFormationAngle of int.MaxValue means no final angle is forced.
			/// </summary>
			private MoveAlongPoints(List<Vector3> smoothPoints, bool useDelay, bool additionalDelayPerRow, bool forceMovement, bool useDummyAngle, Transform finalLookAtTarget, int finalFormationAngle)
			{
				SmoothPoints = smoothPoints;
				UseDelay = useDelay;
				AdditionalDelayPerRow = additionalDelayPerRow;
				FinalAngle = finalFormationAngle;
				FinalLookAtTarget = finalLookAtTarget;
				ForceMovement = forceMovement;
				UseDummyAngle = useDummyAngle;
				SpeedPercentage = 0f;
				MovementType = UnitMovementType.Idle;
				IsFaceOff = false;
				MinDistanceMovementMultiplier = 1f;
				ForceFlatten = true;
				ForceFastSteps = false;
				ForceDelay = 0f;
				ForbidDeceleration = false;
				Epsilon = 5f;
				ForbidLocomotionFreeEvents = false;
			}
		}

		/// <summary>
		/// Lock state of movement. In this class it changes only in DoRotateInsteadOfMovement,
		/// which turns Locked into LockedAndWaiting when a move is replaced by a rotation.
		/// </summary>
		public enum MovementLockType
		{
			None,
			Locked,
			LockedAndWaiting
		}

		/// <summary>
		/// Request to walk straight to the formation dummy. DoMoveTowardDummy keeps it in
		/// moveTowardDummyInfo, and OnDoMoveTowardDummyCompleted reads it and clears it.
		/// </summary>
		public struct MoveTowardDummy
		{
			public static readonly MoveTowardDummy Empty = default(MoveTowardDummy);

			public bool DelayAnimation;

			/// <summary>
			/// int.MaxValue means the pawn ends facing the dummy's own yaw.
			/// </summary>
			public int LookAtAngle;

			public Transform LookAtTarget;

			public UnitMovementType MovementType;

			/// <summary>
			/// When set, the meta state is recomputed on arrival, before the movement callback
			/// runs.
			/// </summary>
			public bool UpdateMetaStateAfter;

			public bool UseDummyAngle;

			public float Epsilon;

			public MoveTowardDummy(bool delayAnimation, int lookAtAngle = int.MaxValue, Transform lookAtTarget = null, UnitMovementType movementType = UnitMovementType.March, bool updateMetaStateAfter = false, bool useDummyAngle = true, float epsilon = 5f)
			{
				DelayAnimation = delayAnimation;
				LookAtAngle = lookAtAngle;
				LookAtTarget = lookAtTarget;
				MovementType = movementType;
				UpdateMetaStateAfter = updateMetaStateAfter;
				UseDummyAngle = useDummyAngle;
				Epsilon = epsilon;
			}
		}

		/// <summary>
		/// Rotation request for DoRotate. The constructors leave ModelAngleWorld and
		/// DeltaAngleWorld at 0; DoRotate fills them from the pawn's current yaw.
		/// </summary>
		public struct Rotate
		{
			public float TargetAngleWorld;

			public bool Delay;

			public float Epsilon;

			public float ModelAngleWorld;

			public float DeltaAngleWorld;

			public bool UseDummyAngle;

			public bool FastRotation;

			public RotationAnimationPolicy Policy;

			public Rotate(float targetAngle, bool useDummyAngle, bool delay, bool fastRotation, RotationAnimationPolicy policy = RotationAnimationPolicy.Unset)
			{
				TargetAngleWorld = targetAngle;
				Delay = delay;
				Epsilon = 5f;
				ModelAngleWorld = 0f;
				UseDummyAngle = useDummyAngle;
				DeltaAngleWorld = 0f;
				FastRotation = fastRotation;
				Policy = policy;
			}

			/// <summary>
			/// Same as the first constructor, but with a caller-chosen tolerance in place of the
			/// default 5 degrees.
			/// </summary>
			public Rotate(float targetAngle, bool useDummyAngle, bool delay, bool fastRotation, float epsilon, RotationAnimationPolicy policy = RotationAnimationPolicy.Unset)
				: this(targetAngle, useDummyAngle, delay, fastRotation, policy)
			{
				Epsilon = epsilon;
			}
		}

		/// <summary>
		/// One entry of the pawn's debug animation timeline, built by RecordAnimationEvent. It
		/// formats a name, a wall-clock time and, on request, a colorized stack trace.
		/// </summary>
		[Serializable]
		public struct AnimationEvent : ISerializable
		{
			private static readonly string NameFormat = "{0} / {1}";

			private static readonly string NameFormat2 = "[{0}]\t{1}";

			private static readonly string[] LineSeparators = new string[3] { " at ", ")", ":0" };

			private static readonly string[] ParenthesisSeparator = new string[1] { "(" };

			private static readonly string[] DotSeparator = new string[1] { "." };

			private static readonly string Format = "{0}{1})\r\n";

			/// <summary>
			/// Hour, two-digit minute, second, then millisecond. Only the minute is padded, so
			/// 9:05:07.042 becomes "9:05:7.42".
			/// </summary>
			private static readonly string TimeFormat = "{0}:{1}:{2}.{3}";

			private static readonly string NumericFormat = "D2";

			private static readonly string ColorFormat = "<color=#ffffffff>{0}</color>";

			private static readonly string DebugFormat = "{0}:\nFrame:{1} Time:{2}\n\nStack Trace:\n{3}\n\n";

			/// <summary>
			/// Highlight for AnimState events; every other event type is shown in white.
			/// </summary>
			private static readonly Color HighlightColor = new Color(0.6784314f, 0.84705883f, 0.9019608f);

			public string Name;

			public string StackTraceRaw;

			public string Time;

			public int Frame;

			public AnimationEventType Type;

			public object Data;

			private Color nameColor;

			/// <summary>
			/// Captured for every event when it is constructed, but turned into text only when
			/// BuildTimelineStackTrace runs.
			/// </summary>
			private System.Diagnostics.StackTrace stackTrace;

			/// <summary>
			/// buildStackTrace decides whether the captured trace is formatted right away. If not,
			/// StackTraceRaw stays empty until Serialize writes the event or a caller asks for the
			/// trace.
			/// </summary>
			public AnimationEvent(AnimationEventType type, object data, int frame, bool buildStackTrace)
			{
				Type = type;
				Data = data;
				// A null payload is written as the text "null".
				Name = string.Format(NameFormat, type, data?.ToString() ?? "null");
				DateTime now = DateTime.Now;
				Time = string.Format(TimeFormat, now.Hour, now.Minute.ToString(NumericFormat), now.Second, now.Millisecond);
				Frame = frame;
				stackTrace = new System.Diagnostics.StackTrace();
				StackTraceRaw = string.Empty;
				nameColor = ((Type == AnimationEventType.AnimState) ? HighlightColor : Color.white);
				if (buildStackTrace)
				{
					BuildTimelineStackTrace();
				}
			}

			public string ToDebugString()
			{
				return string.Format(DebugFormat, Name, Frame, Time, StackTraceRaw);
			}

			/// <summary>
			/// Splits the captured trace text on " at ", ")" and ":0" and takes every third token
			/// from a fixed start index. For each one it wraps the last one or two dot-separated
			/// parts before the first "(" in a color tag, then appends it as a line. The trace is
			/// formatted only once, but the frame prefix is added to Name on each call.
			/// </summary>
			public void BuildTimelineStackTrace()
			{
				if (string.IsNullOrEmpty(StackTraceRaw))
				{
					string[] traceTokens = stackTrace.ToString().Split(LineSeparators, StringSplitOptions.RemoveEmptyEntries);
					for (int i = 7; i < traceTokens.Length; i += 3)
					{
						string frameText = traceTokens[i];
						string[] parenthesisParts = frameText.Split(ParenthesisSeparator, StringSplitOptions.None);
						string[] dotParts = parenthesisParts[0].Split(DotSeparator, StringSplitOptions.None);
						// The last dot-separated part is always colored; the one before it is
						// colored too when there is more than one part.
						dotParts[dotParts.Length - 1] = string.Format(ColorFormat, dotParts[dotParts.Length - 1]);
						if (dotParts.Length > 1)
						{
							dotParts[dotParts.Length - 2] = string.Format(ColorFormat, dotParts[dotParts.Length - 2]);
						}
						parenthesisParts[0] = string.Join(".", dotParts);
						frameText = string.Join("(", parenthesisParts);
						StackTraceRaw = string.Format(Format, StackTraceRaw, frameText);
					}
				}
				Name = string.Format(NameFormat2, Frame, Name);
			}

			/// <summary>
			/// Only Name, Type, Time and StackTraceRaw go through the serializer; Data is not
			/// stored. When writing, the stack trace is formatted first so it gets saved. When
			/// reading, the name color is rebuilt from the loaded Type.
			/// </summary>
			public void Serialize(Serializer serializer)
			{
				if (serializer.SerializationMode == SerializationMode.Reading)
				{
					Frame = 2;
				}
				if (serializer.SerializationMode == SerializationMode.Writing && string.IsNullOrEmpty(StackTraceRaw))
				{
					BuildTimelineStackTrace();
				}
				Name = serializer.SerializeElement("Name", Name);
				Type = (AnimationEventType)serializer.SerializeElement("Type", (int)Type);
				Time = serializer.SerializeElement("Time", Time);
				StackTraceRaw = serializer.SerializeElement("StackTraceRaw", StackTraceRaw);
				if (serializer.SerializationMode == SerializationMode.Reading)
				{
					nameColor = ((Type == AnimationEventType.AnimState) ? HighlightColor : Color.white);
				}
			}
		}

		/// <summary>
		/// An animator parameter change, logged by the SetAnimation* methods. ToString looks the
		/// hash up in AnimationVariableNames.ParametersNameByHash to print a readable name.
		/// </summary>
		[Serializable]
		public struct AnimParam
		{
			public object Value;

			public int ParameterHash;

			public string AnimatorName;

			public AnimParam(int parameterHash, object value, string animatorName)
			{
				ParameterHash = parameterHash;
				Value = value;
				AnimatorName = animatorName;
			}

			public override string ToString()
			{
				return string.Format("{0} = {1} / {2}", AnimationVariableNames.ParametersNameByHash[ParameterHash], Value, AnimatorName);
			}
		}

		/// <summary>
		/// Pending wait queued by DoWaitForAnimationState. OnUpdate tests it with
		/// AreOnAnimationState every frame until it matches, then calls UponCompletion.
		/// </summary>
		private struct WaitForAnimationState
		{
			/// <summary>
			/// Tag hash to match. UpdateMetaStateTags rewrites it when it equals the old idle, move
			/// or turn tag.
			/// </summary>
			public int ID;

			public TagMatchType MatchType;

			public PresentationSubPawn[] SubPawns;

			public int SubPawnsCount;

			public PawnActionComplete UponCompletion;

			public PawnAnimationCapability RequiredCapability;

			/// <summary>
			/// When true, every sub pawn with the required capability must match; when false, one
			/// match is enough.
			/// </summary>
			public bool AllSubPawns;

			/// <summary>
			/// -1 accepts any loop; any other value also requires the current state to be on that
			/// loop count.
			/// </summary>
			public int LoopIndex;

			public WaitForAnimationState(int id, PresentationSubPawn[] subPawns, int subPawnsCount, PawnActionComplete uponCompletion, PawnAnimationCapability requiredCapability, TagMatchType matchType = TagMatchType.CurrentState, bool allSubPawns = true, int loopIndex = -1)
			{
				ID = id;
				MatchType = matchType;
				SubPawns = subPawns;
				SubPawnsCount = subPawnsCount;
				UponCompletion = uponCompletion;
				RequiredCapability = requiredCapability;
				AllSubPawns = allSubPawns;
				LoopIndex = loopIndex;
			}
		}

		/// <summary>
		/// Pending wait for one sub pawn's current state to reach TargetProgress. It is checked in
		/// UpdateWaitForAnimationCompletion.
		/// </summary>
		private struct WaitForAnimationCompletion
		{
			public PresentationSubPawn SubPawn;

			public float TargetProgress;

			public bool CurrentLoopOnly;

			public PawnActionComplete UponCompletion;

			/// <summary>
			/// Starts at -1, so the first check can never count as a loop wrap.
			/// </summary>
			public float PreviousProgress;

			/// <summary>
			/// Whole part of the normalized time when the wait was queued, so 1.3 gives 1.
			/// </summary>
			public int InitialLoopCount;

			/// <summary>
			/// State name hash when the wait was queued; if the sub pawn moves to another state,
			/// the wait ends.
			/// </summary>
			public int InitialHash;

			public WaitForAnimationCompletion(PresentationSubPawn subPawn, float targetProgress, bool currentLoopOnly, PawnActionComplete uponCompletion, float previousProgress, int initialLoopCount, int initialHash)
			{
				SubPawn = subPawn;
				TargetProgress = targetProgress;
				CurrentLoopOnly = currentLoopOnly;
				UponCompletion = uponCompletion;
				PreviousProgress = previousProgress;
				InitialLoopCount = initialLoopCount;
				InitialHash = initialHash;
			}
		}

		/// <summary>
		/// Bit flags. All is -1, which sets every bit.
		/// </summary>
		public enum WaitAnimationFlag
		{
			None = 0,
			Idle = 1,
			Move = 2,
			Turn = 4,
			All = -1
		}

		/// <summary>
		/// Hash of the free event that OnMovementAnimationStartChanged starts and stops on the main
		/// sub pawn.
		/// </summary>
		private static readonly int MovementFreeEventHash = Animator.StringToHash("Pawn Movement");

		public AnimationMetaState AnimationMetaState;

		public bool AnimationSubStateFighting;

		/// <summary>
		/// Capability summaries filled in RegisterSubPawns. The Any fields are the OR of the sub
		/// pawns' capabilities and the All fields are the AND, for all sub pawns or for fighters
		/// only.
		/// </summary>
		public PawnAnimationCapability AnimationCapabilitiesAny;

		public PawnAnimationCapability AnimationCapabilitiesAll;

		public PawnAnimationCapability AnimationCapabilitiesAnyFighter;

		public PawnAnimationCapability AnimationCapabilitiesAllFighters;

		public PresentationSubPawn MainSubPawn;

		/// <summary>
		/// Compact list of fighters. After FilterFighterSubPawns only the first
		/// FighterSubPawnsCount entries are set.
		/// </summary>
		public PresentationSubPawn[] FighterSubPawns;

		[HideInInspector]
		public int FighterSubPawnsCount;

		/// <summary>
		/// Tag hashes of the current meta state's idle, move and turn states, set by
		/// InitializeAnimations and UpdateMetaStateTags.
		/// </summary>
		[HideInInspector]
		public int IdleTag;

		[HideInInspector]
		public int MoveTag;

		[HideInInspector]
		public int TurnTag;

		/// <summary>
		/// One-shot override. GetRLUDSVariationValue returns it once and resets it to 0.
		/// </summary>
		public int ForcedNextRLUDSChoice;

		public bool ForbidIdleAlt;

		public bool IsLockedByChoreography;

		private const string DeadPawnSuffix = " DEAD";

		/// <summary>
		/// The callback given to TriggerDeath. OnDeath calls it when the death state machine
		/// finishes.
		/// </summary>
		private PawnActionComplete deathAnimationStarted;

		/// <summary>
		/// Factor in the animator speed set by RefreshAnimationSpeed. ApplyAnimationSpeedMultiplier
		/// compounds it and resets it with 1.
		/// </summary>
		private float animationSpeedMultiplier = 1f;

		/// <summary>
		/// Extra factor kept until UpdateDoSetAnimationSpeedUntilDefenseReady sees the defensive
		/// state reached; it is then set back to 1.
		/// </summary>
		private float animationSpeedMultiplierUntilDefenseReady = 1f;

		/// <summary>
		/// Minimum impact height for projectiles that land on non-lake water in
		/// GetFireProjectileInfo.
		/// </summary>
		private const float ProjectileSeaHeight = 2.8f;

		/// <summary>
		/// Added to a water tile's height to give the minimum impact height over water.
		/// </summary>
		private const float ProjectileTileToWaterHeight = 0.4f;

		/// <summary>
		/// Time left of the latest TeleportToIdleAnimation blend. While it is positive, meta and
		/// sub state changes also teleport to the new idle state. OnUpdate counts it down with
		/// animation time.
		/// </summary>
		private float idleAnimationTeleportTimer;

		/// <summary>
		/// Pending waits. The constructor argument is only the initial capacity.
		/// </summary>
		private List<WaitForAnimationState> waitForAnimationStates = new List<WaitForAnimationState>(10);

		private List<WaitForAnimationCompletion> waitForAnimationCompletions = new List<WaitForAnimationCompletion>(10);

		/// <summary>
		/// Two-flag handshake in OnUpdate. It waits until the idle state has settled, lets one more
		/// frame pass, randomizes the idle frame, then waits for the pawn to leave idle before
		/// arming again.
		/// </summary>
		private bool updateIdleAnimationRandomization_WaitForIdle = true;

		private bool updateIdleAnimationRandomization_IsFirstFrame;

		/// <summary>
		/// doStartFaceEnemy marks a stored face-enemy request that has not started yet.
		/// isFacingEnemy stays true from the start of that request until OnDoFaceEnemyCompleted.
		/// </summary>
		private bool doStartFaceEnemy;

		private bool isFacingEnemy;

		/// <summary>
		/// Arguments of the latest DoFaceEnemy call, read by UpdateDoFaceEnemy once the pawn is
		/// available.
		/// </summary>
		private PresentationUnit doFaceEnemy_EnemyUnit;

		private WorldPosition doFaceEnemy_EnemyPosition;

		private bool doFaceEnemy_UseDummyAngle;

		private FormationMoveBehaviour doFaceEnemy_MoveBehaviour;

		private FaceEnemyBehaviourFlag doFaceEnemy_Behaviour;

		private float doFaceEnemy_Epsilon;

		private PawnActionComplete doFaceEnemy_UponCompletion;

		/// <summary>
		/// Arguments of DoProtectWhenEnemyIsNear, checked every frame. A null target pawn means no
		/// request is pending.
		/// </summary>
		private PresentationPawn doProtectWhenEnemyIsNear_TargetPawn;

		private PresentationBattleUnit doProtectWhenEnemyIsNear_TargetBattleUnit;

		private float doProtectWhenEnemyIsNear_TargetPathLength;

		private PawnActionComplete doProtectWhenEnemyIsNear_UponCompletion;

		/// <summary>
		/// Set when the sub pawns begin to disappear. OnUpdate releases the pawn once none of them
		/// remain.
		/// </summary>
		private bool doDeathDisappearance;

		/// <summary>
		/// The twelve state machines, created in CreateAnimationFSM. They are also held in
		/// animationFSMs so they can be updated, stopped and cleared in bulk.
		/// </summary>
		public MetaStateAnimationStateMachine MetaStateFSM;

		public ProtectAnimationStateMachine ProtectFSM;

		public HitAnimationStateMachine HitFSM;

		public SimpleAnimationStateMachine DeathFSM;

		public DeathAnyAnimationStateMachine DeathAnyFSM;

		public SimpleAnimationStateMachine FightingFSM;

		public SimpleAnimationStateMachine ChargeFSM;

		public IdleAltAnimationStateMachine IdleAltFSM;

		public RLUDSAnimationStateMachine RludsFSM;

		public RotationPawnStateMachine RotationFSM;

		public MovementAnimationStateMachine MovementFSM;

		public AttackAnimationStateMachine AttackFSM;

		/// <summary>
		/// Parameter and tag tables shared by every pawn, built once by InitializeAnimationIDPairs.
		/// </summary>
		private static int[] metaStateVariables;

		private static AnimationIDsPair[] protectIDPairs;

		private static AnimationIDsPair[] deathIDPairs;

		private static AnimationIDsPair[] deathAnyIDPairs;

		private static AnimationIDsPair[] idleAltIDPairs;

		private static AnimationIDsPair[] chargeIDPairs;

		private static AnimationIDsPair[] hitIDPairs;

		private static AnimationIDsPair[] hitNoMetaStateIDPairs;

		private static AnimationIDsPair[] hitHybridIDPairs;

		/// <summary>
		/// The same machines as the fields above, in the order OnUpdate updates them.
		/// animationFSMsCount is 0 when there are none.
		/// </summary>
		private AbstractAnimationStateMachine[] animationFSMs;

		private int animationFSMsCount;

		/// <summary>
		/// Asset reference to the terrain audio modifier, loaded asynchronously by InitializeAudio;
		/// Null means the pawn has no modifier.
		/// </summary>
		[SerializeField]
		[FakeAssetReference(typeof(TerrainPawnAudioModifier))]
		private Cyrotor.Framework.Guid pawnAudioModifier = Cyrotor.Framework.Guid.Null;

		[NonSerialized]
		private TerrainPawnAudioModifier loadedPawnAudioModifier;

		private ILoadAssetRequest audioModifierLoadRequest;

		/// <summary>
		/// Newest-first log of animation events. It is filled only while
		/// RecordPawnAnimationTimeline is true.
		/// </summary>
		private List<AnimationEvent> animationTimeline = new List<AnimationEvent>();

		/// <summary>
		/// Set in Initialize from the application's accessibility level. It gates the recording of
		/// state changes in OnLateUpdate.
		/// </summary>
		private bool canRecordAnimStateEvent;

		/// <summary>
		/// Last seen state name hash for each sub pawn, which OnLateUpdate compares against to
		/// detect state changes.
		/// </summary>
		private int[] previousAnimationStates;

		public FormationAnimationInfo FormationAnimationInfo;

		private const string NameFormat = "Pawn [{0},{1}] of #{2}-{3}";

		/// <summary>
		/// Set when the unit's formation breaks. UpdateFormationBreaking acts on it once the pawn
		/// is free, and until then it is passed to the unit's ShouldUseFormationBehaviour.
		/// </summary>
		private bool breakFormationASAP;

		public MovementLockType MovementLock { get; private set; }

		/// <summary>
		/// True while the current movement was started from the unit's tile movement.
		/// </summary>
		public bool IsMovingAlongTiles;

		/// <summary>
		/// Reset to 1 whenever a movement completes.
		/// </summary>
		public float UnitSpeedMultiplier = 1f;

		/// <summary>
		/// Scratch list the pawn reuses for every path it builds. OnMovementCompleted clears it.
		/// </summary>
		private List<Vector3> workingSmoothPoints = new List<Vector3>();

		/// <summary>
		/// Tile move waiting until MoveAlongState is None and the pawn is not fighting; OnUpdate
		/// retries it every frame.
		/// </summary>
		private MoveAlongTiles moveAlongTilesWaiting = MoveAlongTiles.Empty;

		private MoveTowardDummy moveTowardDummyInfo = MoveTowardDummy.Empty;

		/// <summary>
		/// The caller's movement callback. While it is set, IsAvailable also reports the pawn as
		/// busy.
		/// </summary>
		private PawnActionComplete onMovementCompleted;

		/// <summary>
		/// Records whether OnMovementAnimationStartChanged started the free event, so that stopping
		/// undoes only what was started.
		/// </summary>
		private bool startedMovementFreeEvent;

		/// <summary>
		/// Records whether the audio module asked for a stop event when movement started; the stop
		/// is sent only in that case.
		/// </summary>
		private bool playStopAudioEvent;

		/// <summary>
		/// Speed of the main sub pawn's projectile. 0 means GetProjectileSpeed falls back to the
		/// default projectile.
		/// </summary>
		private float projectileSpeed;

		/// <summary>
		/// Transforms the rotation machine turns. They come from the main sub pawn, or are just the
		/// pawn's own transform when the main sub pawn has none.
		/// </summary>
		private RotationTransformInfo[] rotationTransformInfos;

		public PresentationUnit PresentationUnit;

		public PresentationPawnDefinition Definition;

		public PresentationUnitFormationDummy Dummy;

		public PresentationSubPawn[] SubPawns;

		[HideInInspector]
		public int SubPawnCount;

		[HideInInspector]
		public Transform Transform;

		[HideInInspector]
		public SphereCollider SphereCollider;

		public LineRenderer LineRenderer;

		[HideInInspector]
		public Transform ChariotPivot;

		public RLUDSFlag RLUDS;

		public FightType CurrentFightSequence;

		public ChoreographyRoleType ChoreographyRole;

		public CoordinationValues CoordinationUnitValues;

		public bool AvoidUnitFacingStaticRotation;

		public bool AvoidPawnFacingStaticRotation;

		public bool IsLoaded;

		public bool IsDead;

		public bool IsAnimal;

		public bool IsChariot;

		public bool HasBendingCapability;

		/// <summary>
		/// Half the radius of the sphere collider kept in RegisterSubPawns, or 1 when there is no
		/// collider. It feeds the minimum movement distance and the static-rotation avoidance in
		/// Initialize.
		/// </summary>
		[HideInInspector]
		public float HalfRadius;

		/// <summary>
		/// Local box in which the projectile hit point is picked. OnEnable computes it.
		/// </summary>
		[HideInInspector]
		public Bounds ProjectileLocalBounds;

		private bool isCharging;

		/// <summary>
		/// Source of PawnId. It starts at 1, so an id of 0 marks a pawn not made by
		/// InstantiatePawn.
		/// </summary>
		private static ulong nextPawnId = 1uL;

		public ulong PawnId;

		[SerializeField]
		private TerrainElevationResolverCompanion terrainElevationResolverCompanion;

		/// <summary>
		/// True only for a live pawn whose movement machine exists and is running. ignoreWaitToIdle
		/// also excludes the idle wait after a move ends. isMovingAlongTilesOnly additionally
		/// requires a tile-based move that is running or queued.
		/// </summary>
		public bool IsMoving(bool ignoreWaitToIdle = false, bool isMovingAlongTilesOnly = false)
		{
			if (MovementFSM == null || IsDead)
			{
				return false;
			}
			if (isMovingAlongTilesOnly && !IsMovingAlongTiles && moveAlongTilesWaiting.PresentationUnitMovementData == null)
			{
				return false;
			}
			if (!MovementFSM.IsRunning)
			{
				return false;
			}
			if (ignoreWaitToIdle && MovementFSM.IsWaitingIdleAfterMovement)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Speed is the holder's timescale when the pawn is fighting, in a non-idle state or
		/// moving, and Time.timeScale otherwise, times both multipliers. For example, holder
		/// timescale 2 and multiplier 1.5 give 3. Only animators whose speed differs are changed
		/// and logged.
		/// </summary>
		public void RefreshAnimationSpeed()
		{
			if (PresentationUnit == null || PresentationUnit.PresentationEntityHolder == null)
			{
				return;
			}
			bool isOnActiveState = OnStateMachine(IsFighting);
			float animationSpeed = ((!isOnActiveState && !IsMoving()) ? Time.timeScale : PresentationUnit.PresentationEntityHolder.GetTimescale()) * animationSpeedMultiplier * animationSpeedMultiplierUntilDefenseReady;
			for (int i = 0; i < SubPawnCount; i++)
			{
				PawnAnimator pawnAnimator = SubPawns[i].PawnAnimator;
				if (pawnAnimator != null && pawnAnimator.Speed != animationSpeed)
				{
					pawnAnimator.Speed = animationSpeed;
					if (RecordPawnAnimationTimeline)
					{
						RecordAnimationEvent(AnimationEventType.SetAnimationSpeed, animationSpeed);
					}
				}
			}
			// True while fighting. Otherwise true only when the main animator's current tag is
			// neither the idle tag nor the idle-alt tag.
			bool OnStateMachine(bool onFSM)
			{
				if (onFSM)
				{
					return true;
				}
				int currentStateTagHash = MainSubPawn.PawnAnimator.GetCurrentStateTagHash();
				if (currentStateTagHash != IdleTag)
				{
					return currentStateTagHash != AnimationVariableNames.TagIdleAlt;
				}
				return false;
			}
		}

		/// <summary>
		/// Changes the meta state and starts MetaStateFSM on the given sub pawns, or on all of
		/// them. Asking for the current state only re-evaluates the sub state and ignores subPawns.
		/// Nothing happens for a dead pawn or a main sub pawn that is not active and enabled.
		/// </summary>
		public void SetAnimationMetaState(AnimationMetaState state, bool delay = false, PawnActionComplete uponCompletion = null, PresentationSubPawn[] subPawns = null)
		{
			if (!MainSubPawn.isActiveAndEnabled || IsDead)
			{
				return;
			}
			if (state == AnimationMetaState)
			{
				UpdateAnimationSubState(delay, uponCompletion);
				return;
			}
			AnimationMetaState animationMetaState = AnimationMetaState;
			// Leaving InitialValue always lands in Peace, whatever was asked for. OnDisable resets
			// the state to InitialValue, so the first change after re-enabling always goes to
			// Peace.
			if (AnimationMetaState == AnimationMetaState.InitialValue)
			{
				state = AnimationMetaState.Peace;
			}
			// The tags change before the field, so pending waits on the old idle, move or turn tag
			// are moved to the new state's tags.
			UpdateMetaStateTags(state);
			AnimationMetaState = state;
			if (RecordPawnAnimationTimeline)
			{
				RecordAnimationEvent(AnimationEventType.SetMetaState, state);
			}
			StopIdleAlt();
			// Meta states other than the three below keep id 0.
			int id = 0;
			switch (AnimationMetaState)
			{
			case AnimationMetaState.Clashing:
				id = AnimationVariableNames.Clash;
				break;
			case AnimationMetaState.Peace:
				id = AnimationVariableNames.Safe;
				break;
			case AnimationMetaState.Prepared:
				id = AnimationVariableNames.Prepared;
				break;
			}
			if (!MetaStateFSM.Start(id, true, subPawns ?? SubPawns, uponCompletion, false))
			{
				Diagnostics.LogError($"MetaStateFSM {animationMetaState} -> {state} already running at step #{MetaStateFSM.GetStepIndex()} for {this}.");
				return;
			}
			// A recent idle teleport is redone so the pawn lands in the new meta state's idle.
			if (idleAnimationTeleportTimer > 0f)
			{
				TeleportToIdleAnimation(idleAnimationTeleportTimer);
			}
			IdleAltFSM.OnMetaStateChanged(animationMetaState, state);
			// Leaving Prepared ends the attack idle.
			if (animationMetaState == AnimationMetaState.Prepared)
			{
				AttackFSM.StopAttackIdle();
			}
		}

		/// <summary>
		/// Recomputes the meta state from the unit and the formation. While the pawn is moving,
		/// nothing changes: the callback is attached to the end of the movement instead.
		/// </summary>
		public void UpdateAnimationMetaState(bool delay = false, PawnActionComplete uponCompletion = null)
		{
			if (IsMoving(ignoreWaitToIdle: true))
			{
				MovementFSM.AddAllStepsCompletedDelegate(uponCompletion);
				return;
			}
			// Formation info is used when formation behaviour applies. Otherwise the state is
			// Peace for a safe unit that is not fighting, and the holder's preferred fight state
			// in every other case.
			AnimationMetaState animationMetaState = ((!ShouldUseFormationBehaviour()) ? ((!PresentationUnit.IsSafe || IsFighting) ? PresentationUnit.PresentationEntityHolder.GetPreferredFightAnimationMetaState() : AnimationMetaState.Peace) : FormationAnimationInfo.MetaState);
			// An unresolved state is logged, and the callback is still called so callers are not
			// left waiting.
			if (animationMetaState == AnimationMetaState.InitialValue)
			{
				Diagnostics.LogError("UpdateAnimationMetaState: invalid value for " + this);
				if (uponCompletion != null)
				{
					uponCompletion(this);
				}
			}
			else
			{
				SetAnimationMetaState(animationMetaState, delay, uponCompletion);
			}
		}

		/// <summary>
		/// Peace for any positive speed percentage or any movement other than March. Otherwise the
		/// formation's state if formation behaviour applies and that state is not Peace, else the
		/// holder's preferred fight state.
		/// </summary>
		public AnimationMetaState GetMetaStateForMovement(float speedPercentage, UnitMovementType movementType)
		{
			AnimationMetaState result;
			if (speedPercentage > 0f || movementType != UnitMovementType.March)
			{
				result = AnimationMetaState.Peace;
			}
			else if (ShouldUseFormationBehaviour() && FormationAnimationInfo.MetaState != AnimationMetaState.Peace)
			{
				result = FormationAnimationInfo.MetaState;
			}
			else
			{
				result = PresentationUnit.PresentationEntityHolder.GetPreferredFightAnimationMetaState();
			}
			return result;
		}

		public void DoSetAnimMetaStateForMovement(float speedPercentage, UnitMovementType movementType, bool useDelay, PawnActionComplete uponCompleted = null)
		{
			AnimationMetaState state = GetMetaStateForMovement(speedPercentage, movementType);
			SetAnimationMetaState(state, useDelay, uponCompleted);
		}

		/// <summary>
		/// Turns the pawn toward a tile next to the unit's position, with a 5 degree tolerance. A
		/// tile that is not a neighbour gives int.MaxValue, and then only the callback runs.
		/// </summary>
		public void DoRotateToNeighbourTile(WorldPosition tile, bool delay, PawnActionComplete uponCompletion = null)
		{
			int hexagonAngleToNeighbour = PresentationUnit.WorldPosition.GetHexagonAngleToNeighbour(tile);
			if (hexagonAngleToNeighbour != int.MaxValue)
			{
				if (RecordPawnAnimationTimeline)
				{
					RecordAnimationEvent(AnimationEventType.SetDirection, hexagonAngleToNeighbour);
				}
				SetAngleToLook(hexagonAngleToNeighbour, 5f, delay, RotationAnimationPolicy.Unset, uponCompletion);
			}
			else
			{
				uponCompletion?.Invoke(this);
			}
		}

		/// <summary>
		/// Marks the pawn dead at once, so availability and movement checks see it. It is then
		/// reparented to the world patch under the unit's position, keeping its world placement.
		/// </summary>
		public void TriggerDeath(bool forceKillAnim, int forceKillChoice = -1, PresentationPawn killedBy = null, PawnActionComplete deathAnimationStarted = null)
		{
			IsDead = true;
			ref WorldPatch worldPatchAtPosition = ref Presentation.PresentationWorldController.GetWorldPatchAtPosition(PresentationUnit.WorldPosition);
			Transform.SetParent(worldPatchAtPosition.GameObject.transform, worldPositionStays: true);
			this.PawnDeath?.Invoke(this);
			Presentation.PresentationChoreographyController.RegisterDyingPawn(this);
			// Clears the movement and state bools on sub pawns without the Death capability.
			// OnDeath later clears those that have it.
			ResetMainAnimationVariables(PawnAnimationCapability.Death, PawnAnimationCapability.None);
			// -1 means the death animation choice comes from the death variation roll.
			int deathChoice = forceKillChoice;
			if (deathChoice == -1)
			{
				deathChoice = (int)GetVariationValue(PawnAnimationVariationType.Death);
			}
			SetAnimationInt(AnimationVariableNames.Choice, deathChoice, SubPawns, SubPawnCount, PawnAnimationCapability.Death);
			// forceKillAnim uses DeathAnyFSM, whose pair table starts from tag 0 instead of the
			// hit or start tags.
			SimpleAnimationStateMachine simpleAnimationStateMachine = (forceKillAnim ? DeathAnyFSM : DeathFSM);
			this.deathAnimationStarted = deathAnimationStarted;
			simpleAnimationStateMachine.Start(SubPawns, OnDeath);
		}

		/// <summary>
		/// Removes the pawn without a death animation: clears the death-capable sub pawns' bools
		/// and starts disappearing at once. Unlike TriggerDeath, it does not set IsDead.
		/// </summary>
		public void TriggerDisappear()
		{
			ResetMainAnimationVariables(PawnAnimationCapability.Death, PawnAnimationCapability.Death);
			SetAliveFreeEvent(isAlive: false);
			DoDeathDisappearance();
		}

		/// <summary>
		/// When a victim dies, may play an idle alt on this live, available pawn if its side has no
		/// pawns left to use, or if nothing is left to kill and a full pair is still fighting.
		/// </summary>
		public void OnVictimDeathStarted(PresentationPawn victim)
		{
			if (IsDead || !IsAvailable())
			{
				return;
			}
			PresentationBattle battleOfPresentationUnit = PresentationBattle.GetBattleOfPresentationUnit(PresentationUnit);
			if (battleOfPresentationUnit == null)
			{
				return;
			}
			if (!(PresentationUnit.PresentationEntityHolder is PresentationBattleUnit { FightData: var fightData } presentationBattleUnit))
			{
				return;
			}
			if (fightData == null)
			{
				return;
			}
			if (presentationBattleUnit.BattleGroupRole == BattleGroupRoleType.Invalid)
			{
				Diagnostics.LogError("Is it a normal case?");
				return;
			}
			// True only when neither side has pawns left to kill.
			bool noKillsRemaining = fightData.AttackersToKillRemaining == 0 && fightData.DefendersToKillRemaining == 0;
			List<PresentationPawn> availablePawns = ((presentationBattleUnit.BattleGroupRole == BattleGroupRoleType.Defender) ? fightData.DefenderAvailablePawns : fightData.AttackerAvailablePawns);
			if (availablePawns == null)
			{
				Diagnostics.LogError("Is it a normal case?");
			}
			else if (availablePawns.Count == 0 || (noKillsRemaining && fightData.IsAnyFightInProgressWithCompletePair(false)))
			{
				float initialPawnsToKill = ((presentationBattleUnit.BattleGroupRole == BattleGroupRoleType.Defender) ? fightData.DefenderPawnsToKillInitial : fightData.AttackerPawnsToKillInitial);
				// The chance is divided by the side's initial kill count: a FightIdleAltChance of
				// 0.5 with 10 pawns gives 0.05 per call.
				if ((double)(Presentation.PresentationChoreographyController.FightIdleAltChance / initialPawnsToKill) >= Random.NextDouble())
				{
					IdleAltFSM.ForceTrigger(0f);
				}
			}
		}

		/// <summary>
		/// RLUDS is possible only while clashing and when at least one RLUDS flag is left after
		/// RegisterSubPawns removed the fighters' restrictions.
		/// </summary>
		public bool CanRLUDS()
		{
			if (AnimationMetaState == AnimationMetaState.Clashing)
			{
				return RLUDS != RLUDSFlag.None;
			}
			return false;
		}

		public bool CanUsePreparedAttack()
		{
			return Definition.CanUsePreparedAttack;
		}

		/// <summary>
		/// Allowed only for a live pawn with no non-looping machine running and no choreography
		/// role, and only when the holder lets its pawns play idle alt.
		/// </summary>
		public bool CanTriggerIdleAlt()
		{
			if (!IsDead && !IsAnyAnimationFSMRunning() && ChoreographyRole == ChoreographyRoleType.None)
			{
				return PresentationUnit.PresentationEntityHolder.CanPawnsPlayIdleAltAnimation();
			}
			return false;
		}

		/// <summary>
		/// Jumps every sub pawn to a random point of its current state. Blending cross-fades over
		/// duration; otherwise the state is replayed at once.
		/// </summary>
		public void RandomizeCurrentAnimationFrame(bool blend, bool forceSynchronization, float duration = 0.25f)
		{
			float sharedFrameOffset = -1f;
			for (int i = 0; i < SubPawnCount; i++)
			{
				PresentationSubPawn presentationSubPawn = SubPawns[i];
				PawnAnimator pawnAnimator = presentationSubPawn.PawnAnimator;
				float speed = pawnAnimator.Speed;
				int currentStateNameHash = pawnAnimator.GetCurrentStateNameHash();
				float currentStateDuration = pawnAnimator.GetCurrentStateDuration();
				float frameOffset = 0f;
				// Sub pawn 0 always rolls. Others roll only if unsynchronized or forced, and
				// synchronized ones take sub pawn 0's roll in the end anyway.
				if (i == 0 || !presentationSubPawn.SynchronizeAnimationFrameWithOthers || forceSynchronization)
				{
					frameOffset = (float)Random.NextDouble();
					if (blend)
					{
						// When blending, the 0–1 roll is scaled by state duration times speed: a
						// roll of 0.4 on a 2 second state at speed 1.5 gives 1.2.
						frameOffset *= currentStateDuration * speed;
					}
					if (RecordPawnAnimationTimeline)
					{
						RecordAnimationEvent(AnimationEventType.RandomizeFrame, currentStateNameHash);
					}
					if (i == 0)
					{
						sharedFrameOffset = frameOffset;
					}
				}
				if (presentationSubPawn.SynchronizeAnimationFrameWithOthers)
				{
					frameOffset = sharedFrameOffset;
				}
				if (blend)
				{
					pawnAnimator.CrossFadeInFixedTime(currentStateNameHash, duration, 0, frameOffset);
				}
				else
				{
					pawnAnimator.Play(currentStateNameHash, 0, frameOffset);
				}
			}
		}

		public void StopIdleAlt()
		{
			IdleAltFSM.Stop();
		}

		/// <summary>
		/// Asking for the current value only calls back. Otherwise FightingFSM switches the sub
		/// state on every sub pawn.
		/// </summary>
		public void SetAnimationSubState(bool fighting, bool delay = false, PawnActionComplete uponCompletion = null)
		{
			if (AnimationSubStateFighting == fighting)
			{
				uponCompletion?.Invoke(this);
				return;
			}
			AnimationSubStateFighting = fighting;
			if (RecordPawnAnimationTimeline)
			{
				RecordAnimationEvent(AnimationEventType.SetSubState, fighting);
			}
			FightingFSM.Start(fighting, SubPawns, uponCompletion, delay, true);
			// As in SetAnimationMetaState, a recent idle teleport is redone for the new sub state,
			// and the Fighting bool is set directly as well.
			if (idleAnimationTeleportTimer > 0f && FightingFSM.IsRunning)
			{
				TeleportToIdleAnimation(idleAnimationTeleportTimer);
				SetAnimationBool(AnimationVariableNames.Fighting, fighting, SubPawns, SubPawnCount);
			}
		}

		/// <summary>
		/// Skipped, with an immediate callback, while there is no fight sequence and any animator
		/// has Moving set.
		/// </summary>
		public void UpdateAnimationSubState(bool hasEnemy, bool delay, PawnActionComplete uponCompletion = null)
		{
			if (CurrentFightSequence == FightType.None && IsAnyAnimatorBool(AnimationVariableNames.Moving))
			{
				uponCompletion?.Invoke(this);
				return;
			}
			// Fighting whenever IsFighting. Otherwise the formation's sub state when formation
			// behaviour applies, else GetAnimationSubStateDefault.
			AnimationSubState animationSubState = ((!IsFighting) ? (ShouldUseFormationBehaviour() ? FormationAnimationInfo.SubState : GetAnimationSubStateDefault(hasEnemy)) : AnimationSubState.Fighting);
			bool fighting = animationSubState == AnimationSubState.Fighting;
			SetAnimationSubState(fighting, delay, uponCompletion);
		}

		public void UpdateAnimationSubState(bool delay, PawnActionComplete uponCompletion = null)
		{
			// An enemy counts as present when the pawn is fighting or the holder is not safe.
			bool hasEnemy = IsFighting || !PresentationUnit.PresentationEntityHolder.IsSafe();
			UpdateAnimationSubState(hasEnemy, delay, uponCompletion);
		}

		/// <summary>
		/// A ProtectAnimationType of 0 stops protection, drops any defense-ready speed boost, then
		/// calls back. The Up type drives every sub pawn; the other types drive only the fighters.
		/// </summary>
		public void SetProtectAnimation(ProtectAnimationType protectType, bool delay = false, PawnActionComplete uponCompletion = null)
		{
			if (protectType != 0)
			{
				StopIdleAlt();
				PresentationSubPawn[] subPawns = ((protectType != ProtectAnimationType.Up) ? FighterSubPawns : SubPawns);
				ProtectFSM.Start((int)protectType, subPawns, uponCompletion, delay);
				return;
			}
			ProtectFSM.Stop();
			RestoreAnimatorSpeedForDefenseReady();
			uponCompletion?.Invoke(this);
		}

		/// <summary>
		/// Sets the protect choice and starts the machine, then jumps straight into the up or front
		/// protect state with no blend. The start point is random unless the unit uses disciplined
		/// variation.
		/// </summary>
		public void TeleportToProtectAnimation(ProtectAnimationType protectType)
		{
			SetAnimationInt(AnimationVariableNames.ChoiceProtect, (int)protectType, SubPawns, SubPawnCount, PawnAnimationCapability.Protect);
			SetProtectAnimation(protectType);
			int id = ((protectType == ProtectAnimationType.Up) ? AnimationVariableNames.ProtectUpState : AnimationVariableNames.ProtectFrontState);
			bool randomOffset = !CoordinationUnitValues.UseDisciplinedVariation;
			PlayAnimationState(id, 0f, PawnAnimationCapability.Protect, randomOffset);
		}

		/// <summary>
		/// Returns 1.5 for idle and movement when variation is disciplined, the pawn is not
		/// clashing and some sub pawn has UseSixthVariation. StartAnimation maps any value above 1
		/// to the sixth variation. Without a unit the result is 0.
		/// </summary>
		public float GetVariationValue(PawnAnimationVariationType type)
		{
			if ((type == PawnAnimationVariationType.Idle || type == PawnAnimationVariationType.Movement) && CoordinationUnitValues.UseDisciplinedVariation && AnimationMetaState != AnimationMetaState.Clashing && (AnimationCapabilitiesAny & PawnAnimationCapability.UseSixthVariation) == PawnAnimationCapability.UseSixthVariation)
			{
				return 1.5f;
			}
			if (type == PawnAnimationVariationType.RLUDS)
			{
				return GetRLUDSVariationValue();
			}
			if (PresentationUnit == null)
			{
				return 0f;
			}
			return PresentationUnit.AnimationVariation.GetValue(type);
		}

		/// <summary>
		/// Returns 0 when the pawn has no RLUDS flags. A forced choice is returned once. Otherwise
		/// it rerolls until a value maps to an allowed, not forbidden flag: with LeftUp|RightUp
		/// allowed and LeftUp forbidden, only rolls mapping to RightUp come back.
		/// </summary>
		public float GetRLUDSVariationValue(RLUDSFlag forbiddenRLUDS = RLUDSFlag.None)
		{
			if (RLUDS == RLUDSFlag.None)
			{
				return 0f;
			}
			if (ForcedNextRLUDSChoice != 0)
			{
				int forcedNextRLUDSChoice = ForcedNextRLUDSChoice;
				ForcedNextRLUDSChoice = 0;
				return forcedNextRLUDSChoice;
			}
			// If every allowed flag is forbidden (extra forbidden flags aside), the ban is dropped.
			// Otherwise the loop below could never find a value.
			if ((forbiddenRLUDS & RLUDS) == RLUDS)
			{
				forbiddenRLUDS = RLUDSFlag.None;
			}
			float variationValue = 0f;
			bool isAllowed = false;
			while (!isAllowed)
			{
				variationValue = PresentationUnit.AnimationVariation.GetValue(PawnAnimationVariationType.RLUDS);
				RLUDSFlag rolledRLUDSFlag = PawnHelper.IntToRLUDSFlag((int)variationValue);
				if ((rolledRLUDSFlag & RLUDS) == RLUDSFlag.None)
				{
					isAllowed = false;
				}
				else if ((forbiddenRLUDS & rolledRLUDSFlag) == rolledRLUDSFlag)
				{
					isAllowed = false;
				}
				else
				{
					isAllowed = true;
				}
			}
			return variationValue;
		}

		/// <summary>
		/// Exactly 1 resets the multiplier and any other value compounds it: 2 then 0.5 gives 1.
		/// After 0, the multiplier stays 0 until it is reset with 1.
		/// </summary>
		public void ApplyAnimationSpeedMultiplier(float multiplier)
		{
			if (multiplier < 0f)
			{
				Diagnostics.LogError($"Cannot apply negative animation speed multiplier {multiplier} on {this}.");
				return;
			}
			if (multiplier == 1f)
			{
				animationSpeedMultiplier = multiplier;
			}
			else
			{
				animationSpeedMultiplier *= multiplier;
			}
			RefreshAnimationSpeed();
		}

		/// <summary>
		/// Replaces the defense-ready factor rather than compounding it. It then checks at once
		/// whether the target state is reached, which can set the factor back to 1 within this
		/// call.
		/// </summary>
		public void SpeedUpAnimationUntilDefenseReady(float multiplier)
		{
			if (multiplier < 0f)
			{
				Diagnostics.LogError($"Cannot apply negative animation speed multiplier {multiplier} on {this}.");
				return;
			}
			animationSpeedMultiplierUntilDefenseReady = multiplier;
			RefreshAnimationSpeed();
			UpdateDoSetAnimationSpeedUntilDefenseReady();
		}

		/// <summary>
		/// Idle state name hash for the meta state. Clashing and Prepared use their pending idle
		/// when the sub state is not fighting. Any other meta state, including InitialValue, gives
		/// 0.
		/// </summary>
		public int GetIdleStateNameHash()
		{
			switch (AnimationMetaState)
			{
			case AnimationMetaState.Peace:
				return AnimationVariableNames.SafeIdleState;
			case AnimationMetaState.Clashing:
				if (!AnimationSubStateFighting)
				{
					return AnimationVariableNames.ClashPendingIdleState;
				}
				return AnimationVariableNames.ClashIdleState;
			case AnimationMetaState.Prepared:
				if (!AnimationSubStateFighting)
				{
					return AnimationVariableNames.PreparedPendingIdleState;
				}
				return AnimationVariableNames.PreparedIdleState;
			default:
				return 0;
			}
		}

		public void PlayAnimationState(int stateHash, float blendDuration, PawnAnimationCapability requiredCapability, bool randomOffset)
		{
			PlayAnimationState(stateHash, blendDuration, requiredCapability, randomOffset, SubPawns, SubPawnCount);
		}

		/// <summary>
		/// Cross-fades to stateHash on each listed sub pawn that has the required capability,
		/// skipping those already in that state unless restart is set. One random offset is shared;
		/// unsynchronized sub pawns draw their own.
		/// </summary>
		public void PlayAnimationState(int stateHash, float blendDuration, PawnAnimationCapability requiredCapability, bool randomOffset, PresentationSubPawn[] subPawns, int subPawnCount, bool restart = false)
		{
			if (RecordPawnAnimationTimeline)
			{
				if (!AnimationVariableNames.AnimatorStatesNameByHash.TryGetValue(stateHash, out var value))
				{
					value = stateHash.ToString();
				}
				RecordAnimationEvent(AnimationEventType.TeleportAnimation, string.Format("{0} {1} sec", value, blendDuration));
			}
			float sharedRandomOffset = 0f;
			if (randomOffset)
			{
				sharedRandomOffset = PresentationUnit.GetAnimationRandomDelay();
			}
			for (int i = 0; i < subPawnCount; i++)
			{
				PresentationSubPawn presentationSubPawn = subPawns[i];
				if ((presentationSubPawn.AnimationCapabilities & requiredCapability) == requiredCapability && (restart || presentationSubPawn.PawnAnimator.GetCurrentStateNameHash() != stateHash))
				{
					float normalizedTime = sharedRandomOffset;
					if (randomOffset && !presentationSubPawn.SynchronizeAnimationFrameWithOthers)
					{
						normalizedTime = PresentationUnit.GetAnimationRandomDelay();
					}
					presentationSubPawn.PawnAnimator.CrossFadeInFixedTime(stateHash, blendDuration, 0, normalizedTime);
				}
			}
		}

		public void TeleportToIdleAnimation(float blendDuration)
		{
			int idleStateNameHash = GetIdleStateNameHash();
			// Only sub pawns with Idle capability are moved, each with a random start offset.
			PlayAnimationState(idleStateNameHash, blendDuration, PawnAnimationCapability.Idle, randomOffset: true);
			// Starts the window in which meta and sub state changes also teleport to their idle
			// state.
			idleAnimationTeleportTimer = blendDuration;
		}

		/// <summary>
		/// Keeps the fighters compatible with the choreography. FighterSubPawns holds at least the
		/// fighter count, so the matches always fit.
		/// </summary>
		public void FilterFighterSubPawns(ChoreographyCompatibilityFlag choreography)
		{
			FighterSubPawnsCount = 0;
			int slotCount = SubPawns.Length;
			for (int i = 0; i < slotCount; i++)
			{
				PresentationSubPawn presentationSubPawn = SubPawns[i];
				if (presentationSubPawn.IsFighter && (presentationSubPawn.ChoreographyCompatibility & choreography) == choreography)
				{
					FighterSubPawns[FighterSubPawnsCount] = presentationSubPawn;
					FighterSubPawnsCount++;
				}
			}
			// If nothing is compatible, all sub pawns are used. The fighter array becomes a copy
			// of SubPawns, so later calls filter into it and leave SubPawns whole.
			if (FighterSubPawnsCount == 0)
			{
				Diagnostics.LogError($"{this} doesn't have any sub pawn compatible with {choreography} choreography. Definition is {Definition.Name}");
				FighterSubPawns = (PresentationSubPawn[])SubPawns.Clone();
				FighterSubPawnsCount = FighterSubPawns.Length;
			}
			// Slots past the count are set to null, so fighters kept by an earlier filter don't
			// stay behind.
			slotCount = FighterSubPawns.Length;
			for (int j = FighterSubPawnsCount; j < slotCount; j++)
			{
				FighterSubPawns[j] = null;
			}
		}

		/// <summary>
		/// Takes the Peace tags when the meta state has not been set yet.
		/// </summary>
		protected virtual void InitializeAnimations()
		{
			AnimationMetaState animationMetaState = AnimationMetaState;
			if (animationMetaState == AnimationMetaState.InitialValue)
			{
				animationMetaState = AnimationMetaState.Peace;
			}
			IdleTag = PresentationUnit.GetIdleTag(animationMetaState);
			MoveTag = PresentationUnit.GetMoveTag(animationMetaState);
			TurnTag = PresentationUnit.GetTurnTag(animationMetaState);
		}

		/// <summary>
		/// Called from OnEnable. It sets the idle variation on sub pawns that have the matching
		/// capability, settles the meta state, randomizes the frame and starts the idle-alt machine
		/// if it is not already running.
		/// </summary>
		private void StartAnimation()
		{
			float variationValue = GetVariationValue(PawnAnimationVariationType.Idle);
			PawnAnimationCapability pawnAnimationCapability = ((!(variationValue <= 1f)) ? PawnAnimationCapability.UseSixthVariation : PawnAnimationCapability.UseDisciplinedVariation);
			SetAnimationFloat(AnimationVariableNames.VariationIdle, variationValue, SubPawns, SubPawnCount, pawnAnimationCapability);
			UpdateAnimationMetaState();
			RandomizeCurrentAnimationFrame(blend: true, forceSynchronization: false);
			if (!IdleAltFSM.IsRunning)
			{
				IdleAltFSM.Start(SubPawns, null, true);
			}
		}

		/// <summary>
		/// Acts only when the tags were never set or some sub pawn has the Idle capability. Pending
		/// waits follow the new tags: a wait on the old idle tag now waits on the new idle tag.
		/// </summary>
		private void UpdateMetaStateTags(AnimationMetaState newMetaState)
		{
			if (IdleTag == 0 || (AnimationCapabilitiesAny & PawnAnimationCapability.Idle) == PawnAnimationCapability.Idle)
			{
				int idleTag = IdleTag;
				int moveTag = MoveTag;
				int turnTag = TurnTag;
				IdleTag = PresentationUnit.GetIdleTag(newMetaState);
				MoveTag = PresentationUnit.GetMoveTag(newMetaState);
				TurnTag = PresentationUnit.GetTurnTag(newMetaState);
				int count = waitForAnimationStates.Count;
				for (int i = 0; i < count; i++)
				{
					WaitForAnimationState value = waitForAnimationStates[i];
					if (value.ID == idleTag)
					{
						value.ID = IdleTag;
					}
					else if (value.ID == moveTag)
					{
						value.ID = MoveTag;
					}
					else if (value.ID == turnTag)
					{
						value.ID = TurnTag;
					}
					waitForAnimationStates[i] = value;
				}
			}
		}

		private void OnDeath(PresentationPawn pawn)
		{
			ResetMainAnimationVariables(PawnAnimationCapability.Death, PawnAnimationCapability.Death);
			this.deathAnimationStarted?.Invoke(this);
			SetAliveFreeEvent(isAlive: false);
			DoDeathDisappearance();
		}

		/// <summary>
		/// Clears eight state bools on sub pawns whose capabilities, masked by capability, equal
		/// requiredResult. (Death, None) picks those without Death and (Death, Death) those with
		/// it.
		/// </summary>
		private void ResetMainAnimationVariables(PawnAnimationCapability capability, PawnAnimationCapability requiredResult)
		{
			for (int subPawnIndex = SubPawnCount - 1; subPawnIndex >= 0; subPawnIndex--)
			{
				if ((SubPawns[subPawnIndex].AnimationCapabilities & capability) != requiredResult)
				{
					continue;
				}
				PawnAnimator pawnAnimator = SubPawns[subPawnIndex].PawnAnimator;
				SetAnimationBool(pawnAnimator, AnimationVariableNames.Moving, value: false);
				SetAnimationBool(pawnAnimator, AnimationVariableNames.Turning, value: false);
				SetAnimationBool(pawnAnimator, AnimationVariableNames.Clash, value: false);
				SetAnimationBool(pawnAnimator, AnimationVariableNames.Safe, value: false);
				SetAnimationBool(pawnAnimator, AnimationVariableNames.Prepared, value: false);
				SetAnimationBool(pawnAnimator, AnimationVariableNames.AttackRLUDS, value: false);
				SetAnimationBool(pawnAnimator, AnimationVariableNames.DefenseRLUDS, value: false);
				SetAnimationBool(pawnAnimator, AnimationVariableNames.Fighting, value: false);
			}
		}

		/// <summary>
		/// Builds the shared tables. It must run before any pawn's CreateAnimationFSM, which passes
		/// these static arrays to the state machines; static fields start out null.
		/// </summary>
		public static void InitializeAnimationIDPairs()
		{
			metaStateVariables = new int[3]
			{
				AnimationVariableNames.Safe,
				AnimationVariableNames.Clash,
				AnimationVariableNames.Prepared
			};
			deathIDPairs = new AnimationIDsPair[1]
			{
				new AnimationIDsPair(new int[2]
				{
					AnimationVariableNames.TagHit,
					AnimationVariableNames.TagStart
				}, new int[1] { AnimationVariableNames.TagDeath })
			};
			deathAnyIDPairs = new AnimationIDsPair[1]
			{
				new AnimationIDsPair(0, AnimationVariableNames.TagDeath)
			};
			protectIDPairs = new AnimationIDsPair[1]
			{
				new AnimationIDsPair(new int[3]
				{
					AnimationVariableNames.TagSafe,
					AnimationVariableNames.TagClash,
					AnimationVariableNames.TagPrepared
				}, new int[1] { AnimationVariableNames.TagProtect })
			};
			idleAltIDPairs = new AnimationIDsPair[1]
			{
				new AnimationIDsPair(new int[3]
				{
					AnimationVariableNames.TagSafe,
					AnimationVariableNames.TagClash,
					AnimationVariableNames.TagPrepared
				}, new int[1] { AnimationVariableNames.TagIdleAlt })
			};
			chargeIDPairs = new AnimationIDsPair[1]
			{
				new AnimationIDsPair(AnimationVariableNames.TagSafeMove, AnimationVariableNames.TagCharge)
			};
			hitIDPairs = new AnimationIDsPair[1]
			{
				new AnimationIDsPair(new int[3]
				{
					AnimationVariableNames.TagStart,
					AnimationVariableNames.TagProtect,
					AnimationVariableNames.TagPrepared
				}, new int[1] { AnimationVariableNames.TagHit })
			};
			hitNoMetaStateIDPairs = new AnimationIDsPair[1]
			{
				new AnimationIDsPair(new int[3]
				{
					AnimationVariableNames.TagStart,
					AnimationVariableNames.TagProtect,
					AnimationVariableNames.TagSafe
				}, new int[1] { AnimationVariableNames.TagHit })
			};
			hitHybridIDPairs = new AnimationIDsPair[1]
			{
				new AnimationIDsPair(new int[4]
				{
					AnimationVariableNames.TagStart,
					AnimationVariableNames.TagProtect,
					AnimationVariableNames.TagPrepared,
					AnimationVariableNames.TagSafe
				}, new int[1] { AnimationVariableNames.TagHit })
			};
		}

		/// <summary>
		/// A capability set without Idle gets hitNoMetaStateIDPairs, whose source tags include
		/// TagSafe in place of TagPrepared. A set with Idle gets hitIDPairs.
		/// </summary>
		public static AnimationIDsPair[] GetHitIDPairs(PawnAnimationCapability animationCapability)
		{
			if ((animationCapability & PawnAnimationCapability.Idle) == 0)
			{
				return hitNoMetaStateIDPairs;
			}
			if ((animationCapability & PawnAnimationCapability.Idle) != 0)
			{
				return hitIDPairs;
			}
			return hitHybridIDPairs;
		}

		/// <summary>
		/// Looping machines and fsmToIgnore don't count. Every machine is checked, so str lists all
		/// the running ones.
		/// </summary>
		public bool IsAnyAnimationFSMRunning(AbstractAnimationStateMachine fsmToIgnore = null, StringBuilder str = null)
		{
			bool result = false;
			int fsmCount = animationFSMs.Length;
			for (int i = 0; i < fsmCount; i++)
			{
				AbstractAnimationStateMachine abstractAnimationStateMachine = animationFSMs[i];
				if (abstractAnimationStateMachine.IsRunning && !abstractAnimationStateMachine.DoesLoop && abstractAnimationStateMachine != fsmToIgnore)
				{
					str?.Append($" - animation fsm ({abstractAnimationStateMachine} step #{abstractAnimationStateMachine.GetStepIndex()}) running for {this}.\n");
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// Uses the same filter as IsAnyAnimationFSMRunning: looping machines and fsmToIgnore keep
		/// running.
		/// </summary>
		public void StopAllAnimationFSM(AbstractAnimationStateMachine fsmToIgnore = null)
		{
			int fsmCount = animationFSMs.Length;
			for (int i = 0; i < fsmCount; i++)
			{
				AbstractAnimationStateMachine abstractAnimationStateMachine = animationFSMs[i];
				if (abstractAnimationStateMachine.IsRunning && !abstractAnimationStateMachine.DoesLoop && abstractAnimationStateMachine != fsmToIgnore)
				{
					abstractAnimationStateMachine.Stop();
				}
			}
		}

		public AbstractAnimationStateMachine GetFightFSM()
		{
			bool canRLUDS = CanRLUDS();
			return GetFightFSM(canRLUDS);
		}

		/// <summary>
		/// RLUDS fights go through RludsFSM and all other fights through AttackFSM.
		/// </summary>
		public AbstractAnimationStateMachine GetFightFSM(bool canRLUDS)
		{
			if (canRLUDS)
			{
				return RludsFSM;
			}
			return AttackFSM;
		}

		public string BuildAnimationDebugString()
		{
			return string.Empty + GetAnimationFSMString(MetaStateFSM, "MetaState") + GetAnimationFSMString(ProtectFSM, "Protect") + GetAnimationFSMString(AttackFSM, "Attack") + GetAnimationFSMString(HitFSM, "Hit") + GetAnimationFSMString(DeathFSM, "Death") + GetAnimationFSMString(DeathAnyFSM, "Death Any") + GetAnimationFSMString(FightingFSM, "Fighting") + GetAnimationFSMString(ChargeFSM, "Charge") + GetAnimationFSMString(RludsFSM, "RLUDS") + GetAnimationFSMString(RotationFSM, "Rotation") + GetAnimationFSMString(MovementFSM, "Movement");
		}

		private static string GetAnimationFSMString(AbstractAnimationStateMachine fsm, string name)
		{
			if (fsm.IsRunning)
			{
				return $"   {name} : #{fsm.GetStepIndex()}\n";
			}
			return string.Empty;
		}

		/// <summary>
		/// RegisterSubPawns must run first, because HitFSM is built from AnimationCapabilitiesAll
		/// and RotationFSM from rotationTransformInfos. The array order is the order OnUpdate
		/// updates the machines in.
		/// </summary>
		private void CreateAnimationFSM()
		{
			MetaStateFSM = new MetaStateAnimationStateMachine(metaStateVariables, VariableType.Bool, null, this, PawnAnimationCapability.Idle);
			ProtectFSM = new ProtectAnimationStateMachine(AnimationVariableNames.ChoiceProtect, VariableType.Int, protectIDPairs, this, PawnAnimationCapability.Protect);
			DeathFSM = new SimpleAnimationStateMachine(AnimationVariableNames.Death, VariableType.Trigger, deathIDPairs, this, PawnAnimationCapability.Death, true, true);
			DeathAnyFSM = new DeathAnyAnimationStateMachine(AnimationVariableNames.DeathAny, VariableType.Trigger, deathAnyIDPairs, this, PawnAnimationCapability.Death, true, true);
			FightingFSM = new SimpleAnimationStateMachine(AnimationVariableNames.Fighting, VariableType.Bool, null, this, PawnAnimationCapability.None, false, false);
			ChargeFSM = new SimpleAnimationStateMachine(AnimationVariableNames.Charge, VariableType.Trigger, chargeIDPairs, this, PawnAnimationCapability.Charge, false, false);
			AttackFSM = new AttackAnimationStateMachine(this, PawnAnimationCapability.None, false);
			IdleAltFSM = new IdleAltAnimationStateMachine(AnimationVariableNames.IdleAlt, VariableType.Trigger, idleAltIDPairs, this, PawnAnimationCapability.IdleAlt);
			RludsFSM = new RLUDSAnimationStateMachine(this, PawnAnimationCapability.None);
			MovementFSM = new MovementAnimationStateMachine(this, PawnAnimationCapability.Move);
			RotationFSM = new RotationPawnStateMachine(this, rotationTransformInfos);
			HitFSM = new HitAnimationStateMachine(AnimationVariableNames.Hit, VariableType.Trigger, GetHitIDPairs(AnimationCapabilitiesAll), this, PawnAnimationCapability.Hit, false, true);
			// Movement animation start and stop drive the free event and the movement audio.
			MovementFSM.AnimationStartChanged += OnMovementAnimationStartChanged;
			animationFSMs = new AbstractAnimationStateMachine[12]
			{
				MetaStateFSM,
				ProtectFSM,
				HitFSM,
				DeathFSM,
				DeathAnyFSM,
				FightingFSM,
				ChargeFSM,
				AttackFSM,
				IdleAltFSM,
				RludsFSM,
				RotationFSM,
				MovementFSM
			};
			animationFSMsCount = animationFSMs.Length;
		}

		/// <summary>
		/// Releases the machines in reverse creation order and clears every reference. Afterwards
		/// OnUpdate loops over zero machines, and IsMoving and MoveAlongState report no movement.
		/// </summary>
		private void ReleaseFSMs()
		{
			if (animationFSMs != null)
			{
				for (int fsmIndex = animationFSMs.Length - 1; fsmIndex >= 0; fsmIndex--)
				{
					animationFSMs[fsmIndex].Release();
				}
				animationFSMs = null;
			}
			MetaStateFSM = null;
			ProtectFSM = null;
			HitFSM = null;
			DeathFSM = null;
			DeathAnyFSM = null;
			FightingFSM = null;
			IdleAltFSM = null;
			RludsFSM = null;
			RotationFSM = null;
			ChargeFSM = null;
			AttackFSM = null;
			MovementFSM = null;
			animationFSMsCount = 0;
		}

		/// <summary>
		/// Reads the animator's state straight from the shared animation sequencer, using the
		/// animator's input index. It compares either the tag hash or the name hash for the current
		/// and the destination state; a destination index below 0 means no transition. A null
		/// animator gives false.
		/// </summary>
		public static bool DoesAnimatorHaveStateID(PawnAnimator animator, int id, TagMatchType type = TagMatchType.CurrentState, bool idIsTag = true, int loopIndex = -1)
		{
			if (animator == null)
			{
				return false;
			}
			bool currentStateMatches = false;
			bool nextStateMatches = false;
			bool isInTransition = false;
			AnimationInput animationInput = Presentation.PresentationAnimationController.AnimationSequencer.AnimationInputs.Container[animator.AnimationInputIndex];
			ref AnimatorController animatorController = ref Presentation.PresentationAnimationController.AnimationSequencer.AllControllers[animationInput.AnimatorControllerIndex];
			if (type != TagMatchType.NextState)
			{
				ref AnimatorState currentState = ref animatorController.AllStates[animationInput.CurrentStateIndex];
				// A loopIndex of -1 skips the loop check.
				currentStateMatches = (((!idIsTag) ? ((int)currentState.StateNameHash) : currentState.TagHash) == id && (loopIndex == -1 || animationInput.CurrentStateLoopCount == loopIndex));
			}
			if (type != TagMatchType.CurrentState)
			{
				if (animationInput.DestinationStateIndex < 0)
				{
					nextStateMatches = false;
					isInTransition = false;
				}
				else
				{
					ref AnimatorState nextState = ref animatorController.AllStates[animationInput.DestinationStateIndex];
					nextStateMatches = ((!idIsTag) ? ((int)nextState.StateNameHash) : nextState.TagHash) == id;
					isInTransition = true;
				}
			}
			// For example, CurrentStateNoBlend needs the current state to match with no transition
			// under way, and CurrentStateOnly fails when the destination matches too.
			switch (type)
			{
			case TagMatchType.CurrentState:
				return currentStateMatches;
			case TagMatchType.CurrentAndNextState:
				return currentStateMatches && nextStateMatches;
			case TagMatchType.CurrentStateNoBlend:
				return currentStateMatches && !isInTransition;
			case TagMatchType.NextState:
				return nextStateMatches;
			case TagMatchType.CurrentStateOnly:
				return currentStateMatches && !nextStateMatches;
			case TagMatchType.NextStateOnly:
				return !currentStateMatches && nextStateMatches;
			case TagMatchType.CurrentOrNextState:
				return currentStateMatches || nextStateMatches;
			default:
				return false;
			}
		}

		/// <summary>
		/// Null entries and sub pawns without the capability are skipped. None as the capability
		/// lets every sub pawn count, because x &amp; 0 == 0.
		/// </summary>
		public static bool DoesAnySubPawnHaveStateID(PresentationSubPawn[] subPawns, int id, TagMatchType type = TagMatchType.CurrentState, PawnAnimationCapability animationCapability = PawnAnimationCapability.None, bool idIsTag = true, int loopIndex = -1)
		{
			for (int subPawnIndex = subPawns.Length - 1; subPawnIndex >= 0; subPawnIndex--)
			{
				PresentationSubPawn presentationSubPawn = subPawns[subPawnIndex];
				if (!(presentationSubPawn == null) && (presentationSubPawn.AnimationCapabilities & animationCapability) == animationCapability && DoesAnimatorHaveStateID(presentationSubPawn.PawnAnimator, id, type, idIsTag, loopIndex))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Also true for an empty array, or when no sub pawn has the capability.
		/// </summary>
		public static bool DoesAllSubPawnHaveStateID(PresentationSubPawn[] subPawns, int id, TagMatchType type = TagMatchType.CurrentState, PawnAnimationCapability animationCapability = PawnAnimationCapability.None, bool idIsTag = true)
		{
			for (int subPawnIndex = subPawns.Length - 1; subPawnIndex >= 0; subPawnIndex--)
			{
				PresentationSubPawn presentationSubPawn = subPawns[subPawnIndex];
				if (!(presentationSubPawn == null) && (presentationSubPawn.AnimationCapabilities & animationCapability) == animationCapability && !DoesAnimatorHaveStateID(presentationSubPawn.PawnAnimator, id, type, idIsTag))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Sets the bool on the first subPawnsCount entries that have every required capability
		/// bit; None selects them all. The result ANDs the per-animator results.
		/// </summary>
		public bool SetAnimationBool(int variableID, bool value, PresentationSubPawn[] subPawns, int subPawnsCount, PawnAnimationCapability requiredCapability = PawnAnimationCapability.None)
		{
			bool allSucceeded = true;
			for (int i = 0; i < subPawnsCount; i++)
			{
				PresentationSubPawn presentationSubPawn = subPawns[i];
				if ((presentationSubPawn.AnimationCapabilities & requiredCapability) == requiredCapability)
				{
					allSucceeded &= SetAnimationBool(presentationSubPawn.PawnAnimator, variableID, value);
				}
			}
			return allSucceeded;
		}

		public bool SetAnimationFloat(int variableID, float value, PresentationSubPawn[] subPawns, int subPawnsCount, PawnAnimationCapability requiredCapability = PawnAnimationCapability.None)
		{
			bool allSucceeded = true;
			for (int i = 0; i < subPawnsCount; i++)
			{
				PresentationSubPawn presentationSubPawn = subPawns[i];
				if ((presentationSubPawn.AnimationCapabilities & requiredCapability) == requiredCapability)
				{
					allSucceeded &= SetAnimationFloat(presentationSubPawn.PawnAnimator, variableID, value);
				}
			}
			return allSucceeded;
		}

		public bool SetAnimationInt(int variableID, int value, PresentationSubPawn[] subPawns, int subPawnsCount, PawnAnimationCapability requiredCapability = PawnAnimationCapability.None)
		{
			bool allSucceeded = true;
			for (int i = 0; i < subPawnsCount; i++)
			{
				PresentationSubPawn presentationSubPawn = subPawns[i];
				if ((presentationSubPawn.AnimationCapabilities & requiredCapability) == requiredCapability)
				{
					allSucceeded &= SetAnimationInt(presentationSubPawn.PawnAnimator, variableID, value);
				}
			}
			return allSucceeded;
		}

		public void SetAnimationTrigger(int variableID, PresentationSubPawn[] subPawns, int subPawnsCount, PawnAnimationCapability requiredCapability = PawnAnimationCapability.None)
		{
			for (int i = 0; i < subPawnsCount; i++)
			{
				PresentationSubPawn presentationSubPawn = subPawns[i];
				if ((presentationSubPawn.AnimationCapabilities & requiredCapability) == requiredCapability)
				{
					SetAnimationTrigger(presentationSubPawn.PawnAnimator, variableID, value: true);
				}
			}
		}

		/// <summary>
		/// Records the current state hash and loop, queues the wait, and checks it once right away,
		/// so the callback can run before this returns. Starting at 0.9 with target 0.8 completes
		/// at once.
		/// </summary>
		public void DoWaitForAnimationCompletion(PresentationSubPawn subPawn, PawnActionComplete uponCompletion, float targetProgress = 1f, bool currentLoopOnly = true)
		{
			float currentStateNormalizeTime = subPawn.PawnAnimator.GetCurrentStateNormalizeTime();
			int currentStateNameHash = subPawn.PawnAnimator.GetCurrentStateNameHash();
			WaitForAnimationCompletion value = new WaitForAnimationCompletion(subPawn, targetProgress, currentLoopOnly, uponCompletion, -1f, (int)currentStateNormalizeTime, currentStateNameHash);
			waitForAnimationCompletions.Add(value);
			UpdateWaitForAnimationCompletion();
		}

		/// <summary>
		/// A null animator is skipped, and the method returns true in either case.
		/// </summary>
		public bool SetAnimationBool(PawnAnimator animator, int variableID, bool value, bool recordEvent = true)
		{
			if (animator != null)
			{
				animator.SetBool(variableID, value);
				if (recordEvent && RecordPawnAnimationTimeline)
				{
					RecordAnimationEvent(AnimationEventType.SetAnimParam, new AnimParam(variableID, value, animator.Name));
				}
			}
			return true;
		}

		public bool SetAnimationFloat(PawnAnimator animator, int variableID, float value, bool recordEvent = true)
		{
			if (animator != null)
			{
				animator.SetFloat(variableID, value);
				// MoveX, MoveY and Banking are never logged to the timeline.
				if (recordEvent && RecordPawnAnimationTimeline && variableID != AnimationVariableNames.MoveX && variableID != AnimationVariableNames.MoveY && variableID != AnimationVariableNames.Banking)
				{
					RecordAnimationEvent(AnimationEventType.SetAnimParam, new AnimParam(variableID, value, animator.Name));
				}
			}
			return true;
		}

		public bool SetAnimationInt(PawnAnimator animator, int variableID, int value, bool recordEvent = true)
		{
			if (animator != null)
			{
				animator.SetInteger(variableID, value);
				if (recordEvent && RecordPawnAnimationTimeline)
				{
					RecordAnimationEvent(AnimationEventType.SetAnimParam, new AnimParam(variableID, value, animator.Name));
				}
			}
			return true;
		}

		public void SetAnimationTrigger(PawnAnimator animator, int variableID, bool value, bool recordEvent = true)
		{
			if (animator != null)
			{
				// false resets the trigger instead of setting it.
				if (value)
				{
					animator.SetTrigger(variableID);
				}
				else
				{
					animator.ResetTrigger(variableID);
				}
				if (recordEvent && RecordPawnAnimationTimeline)
				{
					RecordAnimationEvent(AnimationEventType.SetAnimParam, new AnimParam(variableID, value, animator.Name));
				}
			}
		}

		/// <summary>
		/// Changes the caller's list in place. It puts the pawn's position first unless it is
		/// already there, optionally inserts a point ahead of the pawn at index 1, then smooths the
		/// list. The list must not be empty.
		/// </summary>
		public void SmoothCurve(List<Vector3> curve, bool addForwardPoint, float curveSmoothness = -1f)
		{
			Vector3 position = Transform.position;
			if (curve[0] != position)
			{
				curve.Insert(0, position);
			}
			if (addForwardPoint)
			{
				Vector3 forwardPoint = position + Transform.forward * Presentation.PresentationChoreographyController.PathPawnForwardCoefficient;
				curve.Insert(1, forwardPoint);
			}
			Presentation.PresentationChoreographyController.SmoothCurve(curve, curveSmoothness);
		}

		/// <summary>
		/// Stops at the first sub pawn whose animator has the bool set.
		/// </summary>
		public bool IsAnyAnimatorBool(int variableId)
		{
			bool isAnyTrue = false;
			for (int i = 0; i < SubPawnCount && !isAnyTrue; i++)
			{
				isAnyTrue |= SubPawns[i].PawnAnimator.GetBool(variableId);
			}
			return isAnyTrue;
		}

		/// <summary>
		/// Outside battle, or without a holder, this is Time.deltaTime. In battle it works out to
		/// deltaTime times the main animator's speed: 0.02 with timescale 2 and speed 3 gives 0.04
		/// × 1.5 = 0.06. A timescale of 0 gives 0.
		/// </summary>
		public float GetAnimationDeltaTime()
		{
			if (PresentationUnit?.PresentationEntityHolder == null || !PresentationUnit.IsInBattle)
			{
				return Time.deltaTime;
			}
			float timescale = PresentationUnit.PresentationEntityHolder.GetTimescale();
			float animationDeltaTime = Time.deltaTime * timescale;
			if (timescale != 0f && MainSubPawn != null && ((UnityEngine.Behaviour)MainSubPawn).enabled)
			{
				animationDeltaTime *= MainSubPawn.PawnAnimator.Speed / timescale;
			}
			return animationDeltaTime;
		}

		/// <summary>
		/// Only tagID and type are used, and the search stops at the first match.
		/// </summary>
		public bool DoesAnyAnimatorHaveTag(int tagID, TagMatchType type = TagMatchType.CurrentState, bool idIsTag = true, bool timeOut = false, float time = 0f)
		{
			bool hasTag = false;
			for (int i = 0; i < SubPawnCount && !hasTag; i++)
			{
				hasTag |= DoesAnimatorHaveStateID(SubPawns[i].PawnAnimator, tagID, type);
			}
			return hasTag;
		}

		/// <summary>
		/// Calls back at once if the pawn is fighting or immobile. Otherwise it stores the request,
		/// stops idle alt and tries to start it; UpdateDoFaceEnemy retries every frame until the
		/// pawn is available. A new call replaces a pending request, callback included.
		/// </summary>
		public void DoFaceEnemy(PresentationUnit enemyUnit, WorldPosition enemyPosition, bool useDummyAngle, FormationMoveBehaviour moveBehaviour, FaceEnemyBehaviourFlag behaviourFlag, PawnActionComplete uponCompletion = null, float epsilon = 5f)
		{
			if (IsFighting || IsImmobile)
			{
				uponCompletion?.Invoke(this);
				return;
			}
			doStartFaceEnemy = true;
			doFaceEnemy_EnemyUnit = enemyUnit;
			doFaceEnemy_EnemyPosition = enemyPosition;
			doFaceEnemy_UseDummyAngle = useDummyAngle;
			doFaceEnemy_MoveBehaviour = moveBehaviour;
			doFaceEnemy_Behaviour = behaviourFlag;
			doFaceEnemy_Epsilon = epsilon;
			doFaceEnemy_UponCompletion = uponCompletion;
			StopIdleAlt();
			UpdateDoFaceEnemy();
		}

		public void DoFaceEnemy(PresentationUnit enemy, bool useDummyAngle, FormationMoveBehaviour moveBehaviour, FaceEnemyBehaviourFlag behaviourFlag, PawnActionComplete uponCompletion = null, float epsilon = 5f)
		{
			// Faces the enemy unit's own position.
			DoFaceEnemy(enemy, enemy.WorldPosition, useDummyAngle, moveBehaviour, behaviourFlag, uponCompletion, epsilon);
		}

		/// <summary>
		/// True from the moment of the request until it completes.
		/// </summary>
		public bool IsFacingEnemy()
		{
			if (!doStartFaceEnemy)
			{
				return isFacingEnemy;
			}
			return true;
		}

		public void DoTriggerHit(bool isFrontHit, bool isFromCharge, bool needsProtection, Vector3 strikerPosition, PawnActionComplete uponCompletion = null)
		{
			HitFSM.Start(isFrontHit, isFromCharge, needsProtection, strikerPosition, SubPawns, uponCompletion);
		}

		public void DoTriggerHit(bool isFrontHit, bool isFromCharge, bool needsProtection, PresentationPawn striker, PawnActionComplete uponCompletion = null)
		{
			// With no striker, the world origin is passed as the striker's position.
			Vector3 strikerPosition = ((striker != null) ? striker.Transform.position : Vector3.zero);
			DoTriggerHit(isFrontHit, isFromCharge, needsProtection, strikerPosition, uponCompletion);
		}

		/// <summary>
		/// Calls back at once if protection is already running. The target's path length is taken
		/// now; later checks use only its progress along that path.
		/// </summary>
		public void DoProtectWhenEnemyIsNear(PresentationPawn targetPawn, PresentationBattleUnit targetBattleUnit, PawnActionComplete uponCompletion = null)
		{
			if (ProtectFSM.IsRunning)
			{
				uponCompletion?.Invoke(this);
				return;
			}
			doProtectWhenEnemyIsNear_TargetPawn = targetPawn;
			doProtectWhenEnemyIsNear_TargetBattleUnit = targetBattleUnit;
			doProtectWhenEnemyIsNear_TargetPathLength = targetPawn.GetPathLength();
			doProtectWhenEnemyIsNear_UponCompletion = uponCompletion;
			UpdateDoProtectWhenEnemyIsNear();
		}

		/// <summary>
		/// Calls back at once when the state already matches; otherwise the wait is queued for
		/// OnUpdate. A requiredCapability of 0 includes every sub pawn.
		/// </summary>
		public void DoWaitForAnimationState(int id, PresentationSubPawn[] subPawns, int subPawnsCount, PawnActionComplete uponCompletion, PawnAnimationCapability requiredCapability = (PawnAnimationCapability)0, TagMatchType matchType = TagMatchType.CurrentState, bool allSubPawns = true, int loopIndex = -1)
		{
			WaitForAnimationState waitInfo = new WaitForAnimationState(id, subPawns, subPawnsCount, uponCompletion, requiredCapability, matchType, allSubPawns, loopIndex);
			if (AreOnAnimationState(ref waitInfo))
			{
				waitInfo.UponCompletion?.Invoke(this);
				return;
			}
			waitForAnimationStates.Add(waitInfo);
			if (RecordPawnAnimationTimeline)
			{
				RecordAnimationEvent(AnimationEventType.WaitStart, $"{AnimationVariableNames.ParametersNameByHash[id]} ({this})");
			}
		}

		public void DoWaitForAnimationState(int id, PresentationSubPawn[] subPawns, PawnActionComplete uponCompletion, PawnAnimationCapability requiredCapability = (PawnAnimationCapability)0, TagMatchType matchType = TagMatchType.CurrentState, bool allSubPawns = true, int loopIndex = -1)
		{
			// The wait covers the whole array.
			DoWaitForAnimationState(id, subPawns, subPawns.Length, uponCompletion, requiredCapability, matchType, allSubPawns, loopIndex);
		}

		/// <summary>
		/// Removes only the first wait with this exact delegate, without calling it.
		/// </summary>
		public void RemoveWaitForAnimationState(PawnActionComplete callbackToRemove)
		{
			int count = waitForAnimationStates.Count;
			for (int i = 0; i < count; i++)
			{
				WaitForAnimationState waitForAnimationState = waitForAnimationStates[i];
				if (waitForAnimationState.UponCompletion == callbackToRemove)
				{
					waitForAnimationStates.RemoveAt(i);
					if (RecordPawnAnimationTimeline)
					{
						RecordAnimationEvent(AnimationEventType.WaitEnd, $"{AnimationVariableNames.ParametersNameByHash[waitForAnimationState.ID]} ({this})");
					}
					break;
				}
			}
		}

		/// <summary>
		/// Removes only the first completion wait with this exact delegate, without calling it.
		/// </summary>
		public void RemoveWaitForAnimationCompletion(PawnActionComplete callbackToRemove)
		{
			int count = waitForAnimationCompletions.Count;
			for (int i = 0; i < count; i++)
			{
				if (waitForAnimationCompletions[i].UponCompletion == callbackToRemove)
				{
					waitForAnimationCompletions.RemoveAt(i);
					break;
				}
			}
		}

		/// <summary>
		/// A wait ends when the state changes, when the loop count passes the previous progress,
		/// when progress reaches the target, or when the loop count differs from the one at the
		/// start. With target 1 and a start at 0.3, it continues at 0.6 and ends at 1.1.
		/// </summary>
		private void UpdateWaitForAnimationCompletion()
		{
			int count = waitForAnimationCompletions.Count;
			for (int waitIndex = 0; waitIndex < count; waitIndex++)
			{
				WaitForAnimationCompletion value = waitForAnimationCompletions[waitIndex];
				int initialLoopCount = value.InitialLoopCount;
				int initialHash = value.InitialHash;
				bool isCompleted = false;
				if (value.SubPawn == null)
				{
					continue;
				}
				float stateProgress = value.SubPawn.PawnAnimator.GetCurrentStateNormalizeTime();
				int loopCount = (int)stateProgress;
				if (value.SubPawn.PawnAnimator.GetCurrentStateNameHash() != initialHash)
				{
					isCompleted = true;
				}
				else if ((int)value.PreviousProgress < loopCount && value.PreviousProgress > 0f)
				{
					isCompleted = true;
				}
				if (value.CurrentLoopOnly)
				{
					// Keeps only the fraction of the current loop: 1.3 becomes 0.3.
					stateProgress -= (int)stateProgress;
				}
				if (stateProgress >= value.TargetProgress || loopCount != initialLoopCount)
				{
					isCompleted = true;
				}
				if (isCompleted)
				{
					// The wait is removed before its callback runs, and the index and count are
					// adjusted. Waits the callback adds are not visited in this pass.
					waitForAnimationCompletions.RemoveAt(waitIndex);
					waitIndex--;
					count--;
					value.UponCompletion?.Invoke(this);
				}
				else
				{
					value.PreviousProgress = (float)loopCount + stateProgress;
					waitForAnimationCompletions[waitIndex] = value;
				}
			}
		}

		/// <summary>
		/// In all mode it returns false at the first mismatch, and true if there is none, including
		/// when no sub pawn qualifies. In any mode it returns true at the first match and false
		/// otherwise.
		/// </summary>
		private bool AreOnAnimationState(ref WaitForAnimationState waitInfo)
		{
			bool allSubPawns = waitInfo.AllSubPawns;
			for (int i = 0; i < waitInfo.SubPawnsCount; i++)
			{
				PresentationSubPawn presentationSubPawn = waitInfo.SubPawns[i];
				if ((presentationSubPawn.AnimationCapabilities & waitInfo.RequiredCapability) != waitInfo.RequiredCapability)
				{
					continue;
				}
				bool isOnState = DoesAnimatorHaveStateID(presentationSubPawn.PawnAnimator, waitInfo.ID, waitInfo.MatchType, idIsTag: true, waitInfo.LoopIndex);
				if (allSubPawns && !isOnState)
				{
					return false;
				}
				if (!allSubPawns && isOnState)
				{
					return true;
				}
			}
			return allSubPawns;
		}

		/// <summary>
		/// Runs only with a pending request and an available pawn; turning does not count as busy.
		/// It clears the pending flag, marks the pawn as facing, then moves to the dummy, rotates,
		/// or completes at once.
		/// </summary>
		private void UpdateDoFaceEnemy()
		{
			if (!doStartFaceEnemy || !IsAvailable(ignoreTurning: true))
			{
				return;
			}
			PresentationUnit presentationUnit = doFaceEnemy_EnemyUnit;
			WorldPosition worldPosition = doFaceEnemy_EnemyPosition;
			FormationMoveBehaviour formationMoveBehaviour = doFaceEnemy_MoveBehaviour;
			FaceEnemyBehaviourFlag faceEnemyBehaviourFlag = doFaceEnemy_Behaviour;
			bool useDummyAngle = doFaceEnemy_UseDummyAngle;
			float epsilon = doFaceEnemy_Epsilon;
			bool isGettingMeleeAttacked = (faceEnemyBehaviourFlag & FaceEnemyBehaviourFlag.IsGettingMeleeAttacked) == FaceEnemyBehaviourFlag.IsGettingMeleeAttacked;
			// Units that avoid static rotation skip it, unless they are being attacked in melee or
			// the move behaviour is Teleport.
			bool skipStaticRotation = AvoidUnitFacingStaticRotation && !isGettingMeleeAttacked && formationMoveBehaviour != FormationMoveBehaviour.Teleport;
			doStartFaceEnemy = false;
			isFacingEnemy = true;
			// The angle to the enemy is a hexagon angle unless UseRealWorldAngle asks for the true
			// world angle.
			int faceAngle = ((faceEnemyBehaviourFlag & FaceEnemyBehaviourFlag.UseRealWorldAngle) != FaceEnemyBehaviourFlag.UseRealWorldAngle) ? PresentationUnit.WorldPosition.GetHexagonAngleToPosition(worldPosition) : Presentation.PresentationWorldController.GetWorldAngleBetweenPositions(PresentationUnit.WorldPosition, worldPosition);
			// With neither an enemy unit nor a valid position, the request completes at once.
			if (presentationUnit == null && worldPosition == WorldPosition.Invalid)
			{
				OnDoFaceEnemyCompleted(this);
				return;
			}
			if (formationMoveBehaviour == FormationMoveBehaviour.MoveToDummyFormation && !PresentationUnit.IsFormation())
			{
				// A unit without a formation cannot use the formation dummy move, so it falls back
				// to NewOrientation.
				formationMoveBehaviour = FormationMoveBehaviour.NewOrientation;
			}
			if (formationMoveBehaviour == FormationMoveBehaviour.MoveToDummyFormation || formationMoveBehaviour == FormationMoveBehaviour.MoveToDummy)
			{
				// int.MaxValue lets DoMoveTowardDummy use the dummy's own yaw.
				int lookAtAngle = (useDummyAngle ? int.MaxValue : faceAngle);
				MoveTowardDummy movement = new MoveTowardDummy(delayAnimation: false, lookAtAngle, null, UnitMovementType.March, updateMetaStateAfter: false, useDummyAngle, epsilon);
				DoMoveTowardDummy(ref movement, OnDoFaceEnemyCompleted);
			}
			else if ((faceEnemyBehaviourFlag & FaceEnemyBehaviourFlag.Rotate) == FaceEnemyBehaviourFlag.Rotate && !skipStaticRotation)
			{
				if (doFaceEnemy_UseDummyAngle)
				{
					faceAngle += GetDummyAngleFormationOffset();
				}
				float angleError = Mathf.DeltaAngle(Transform.eulerAngles.y, faceAngle);
				bool isAlreadyFacing = true;
				// The threshold is the larger of the two tolerances. With 15 and 10 it is 15, so
				// an error of 12 starts no rotation and completes at once.
				if (Mathf.Abs(angleError) > Mathf.Max(Presentation.PresentationChoreographyController.LookAtPawnDeltaAngle, CoordinationUnitValues.DummyOffsetAngle.y))
				{
					// The rotation is delayed only when the pawn is not being attacked in melee.
					Rotate rotate = new Rotate(faceAngle, useDummyAngle, !isGettingMeleeAttacked, fastRotation: false, epsilon);
					DoRotate(ref rotate, OnDoFaceEnemyCompleted);
					isAlreadyFacing = false;
				}
				if (isAlreadyFacing)
				{
					OnDoFaceEnemyCompleted(this);
				}
			}
			else
			{
				OnDoFaceEnemyCompleted(this);
			}
		}

		/// <summary>
		/// Waits until no fight is active (None or Pending), the pawn is not locked by choreography
		/// and no non-looping machine runs. Attackers keep their meta state.
		/// </summary>
		private void UpdateFormationBreaking()
		{
			if (breakFormationASAP && (CurrentFightSequence == FightType.None || CurrentFightSequence == FightType.Pending) && !IsLockedByChoreography && !IsAnyAnimationFSMRunning())
			{
				breakFormationASAP = false;
				if (RecordPawnAnimationTimeline)
				{
					RecordAnimationEvent(AnimationEventType.BrokenFormation, string.Empty);
				}
				AttackFSM.StopAttackIdle();
				if (ChoreographyRole != ChoreographyRoleType.Attacker)
				{
					UpdateAnimationMetaState(delay: true);
				}
			}
		}

		/// <summary>
		/// Updates the meta state unless DontUpdateMetaState is set. With the Protect flag, when
		/// front protect is allowed, the caller's callback goes to SetProtectAnimation instead of
		/// being called here.
		/// </summary>
		private void OnDoFaceEnemyCompleted(PresentationPawn pawn)
		{
			if ((doFaceEnemy_Behaviour & FaceEnemyBehaviourFlag.DontUpdateMetaState) == 0)
			{
				UpdateAnimationMetaState();
			}
			isFacingEnemy = false;
			if ((doFaceEnemy_Behaviour & FaceEnemyBehaviourFlag.Protect) == FaceEnemyBehaviourFlag.Protect && CanUseProtectFrontAnimation())
			{
				SetProtectAnimation(ProtectAnimationType.Front, delay: false, doFaceEnemy_UponCompletion);
			}
			else
			{
				doFaceEnemy_UponCompletion?.Invoke(this);
			}
		}

		/// <summary>
		/// Remaining distance is length times (1 - progress): 20 with progress 0.75 gives 5. At or
		/// below DistanceProtectCharge, with no protect running, front protect starts. The wait
		/// also ends if the target dies, its battle unit loses its role, or front protect is not
		/// allowed.
		/// </summary>
		private void UpdateDoProtectWhenEnemyIsNear()
		{
			PresentationPawn presentationPawn = doProtectWhenEnemyIsNear_TargetPawn;
			if (presentationPawn == null)
			{
				return;
			}
			PresentationBattleUnit presentationBattleUnit = doProtectWhenEnemyIsNear_TargetBattleUnit;
			float targetPathLength = doProtectWhenEnemyIsNear_TargetPathLength;
			bool isWaitOver = presentationPawn.IsDead || presentationBattleUnit.ChoreographyRole == ChoreographyRoleType.None || !CanUseProtectFrontAnimation();
			if (!isWaitOver && targetPathLength * (1f - presentationPawn.TotalPathProgressionPercent) <= Presentation.PresentationChoreographyController.DistanceProtectCharge && !ProtectFSM.IsRunning)
			{
				SetProtectAnimation(ProtectAnimationType.Front);
				isWaitOver = true;
			}
			if (isWaitOver)
			{
				doProtectWhenEnemyIsNear_UponCompletion?.Invoke(this);
				doProtectWhenEnemyIsNear_TargetPawn = null;
				doProtectWhenEnemyIsNear_TargetBattleUnit = null;
				doProtectWhenEnemyIsNear_UponCompletion = null;
				doProtectWhenEnemyIsNear_TargetPathLength = 0f;
			}
		}

		/// <summary>
		/// The target is the protect tag by default. For a formation in Prepared it is the attack
		/// idle tag if all fighters have PreparedIdle, and the prepared tag for idle-capable sub
		/// pawns otherwise. For Peace there is no target and the speed is restored at once.
		/// </summary>
		private void UpdateDoSetAnimationSpeedUntilDefenseReady()
		{
			if (animationSpeedMultiplierUntilDefenseReady != 1f)
			{
				int id = AnimationVariableNames.TagProtect;
				PawnAnimationCapability requiredCapability = PawnAnimationCapability.Protect;
				if (ShouldUseFormationBehaviour())
				{
					switch (FormationAnimationInfo.MetaState)
					{
					case AnimationMetaState.Prepared:
						if ((AnimationCapabilitiesAllFighters & PawnAnimationCapability.PreparedIdle) != 0)
						{
							id = AnimationVariableNames.TagAttackIdle;
							requiredCapability = PawnAnimationCapability.PreparedIdle;
						}
						else
						{
							id = AnimationVariableNames.TagPrepared;
							requiredCapability = PawnAnimationCapability.Idle;
						}
						break;
					case AnimationMetaState.Clashing:
						id = AnimationVariableNames.TagProtect;
						break;
					case AnimationMetaState.Peace:
						id = 0;
						break;
					}
				}
				// The speed is restored once every sub pawn with the required capability is in the
				// target state.
				if (id == 0 || DoesAllSubPawnHaveStateID(SubPawns, id, TagMatchType.CurrentState, requiredCapability))
				{
					RestoreAnimatorSpeedForDefenseReady();
				}
			}
		}

		/// <summary>
		/// Only refreshes the speed when the factor actually changes.
		/// </summary>
		private void RestoreAnimatorSpeedForDefenseReady()
		{
			if (animationSpeedMultiplierUntilDefenseReady != 1f)
			{
				animationSpeedMultiplierUntilDefenseReady = 1f;
				RefreshAnimationSpeed();
			}
		}

		/// <summary>
		/// Each sub pawn starts disappearing. OnUpdate then releases the pawn once every sub pawn
		/// entry compares equal to null.
		/// </summary>
		private void DoDeathDisappearance()
		{
			for (int i = 0; i < SubPawnCount; i++)
			{
				SubPawns[i].DeathDisappearance();
			}
			doDeathDisappearance = true;
		}

		/// <summary>
		/// Does nothing until the modifier asset is loaded. Each sub pawn then gets the position by
		/// reference.
		/// </summary>
		public void ApplyAudioModifier(Vector3 position)
		{
			if (!(loadedPawnAudioModifier == null) && loadedPawnAudioModifier.Loaded)
			{
				for (int i = 0; i < SubPawnCount; i++)
				{
					SubPawns[i].ApplyAudioModifier(ref position, loadedPawnAudioModifier);
				}
			}
		}

		/// <summary>
		/// Starts the asynchronous load and polls it once; OnUpdate keeps polling it every frame.
		/// </summary>
		protected void InitializeAudio()
		{
			if (!pawnAudioModifier.IsNull)
			{
				audioModifierLoadRequest = AssetDatabase.LoadAssetAsync<TerrainPawnAudioModifier>(pawnAudioModifier);
				UpdateWaitForAudioModifierAsyncLoad();
			}
		}

		/// <summary>
		/// Takes the result once the request is done and drops the request, so this runs only once.
		/// A missing asset or a failed LoadIFN is logged.
		/// </summary>
		private void UpdateWaitForAudioModifierAsyncLoad()
		{
			if (audioModifierLoadRequest != null && audioModifierLoadRequest.IsDone)
			{
				loadedPawnAudioModifier = audioModifierLoadRequest.Asset as TerrainPawnAudioModifier;
				audioModifierLoadRequest = null;
				if (loadedPawnAudioModifier == null)
				{
					Diagnostics.LogError(string.Format("In {0} Unable to load asset {1} : {2}", name, typeof(TerrainPawnAudioModifier), pawnAudioModifier));
					return;
				}
				loadedPawnAudioModifier.LoadIFN();
				if (!loadedPawnAudioModifier.Loaded)
				{
					Diagnostics.LogError("In " + name + " Unable to load " + loadedPawnAudioModifier.name);
				}
			}
		}

		/// <summary>
		/// On when either the recording preference or the auto-test recording preference is set.
		/// </summary>
		public static bool RecordPawnAnimationTimeline
		{
			get
			{
				if (!MercuryPreferences.RecordPawnAnimationTimeline)
				{
					return MercuryPreferences.AutoTestRecordPawnAnimationTimeline;
				}
				return true;
			}
		}

		/// <summary>
		/// The newest event goes to index 0. Stack traces are formatted right away only when the
		/// current newest event already has one.
		/// </summary>
		public void RecordAnimationEvent(AnimationEventType type, object data)
		{
			bool buildStackTrace = animationTimeline.Count > 0 && !string.IsNullOrEmpty(animationTimeline[0].StackTraceRaw);
			AnimationEvent value = new AnimationEvent(type, data, Time.frameCount, buildStackTrace);
			animationTimeline.Insert(0, value);
		}

		public void PrintAnimationTimeline()
		{
		}

		internal AnimationTimelineHolder CreateAnimationTimelineHolder()
		{
			return new AnimationTimelineHolder(base.name, animationTimeline);
		}

		public int FormationRow => Dummy.RowIndex;

		public int FormationColumn => Dummy.ColumnIndex;

		public FormationBehaviourDefinition FormationBehaviour => PresentationUnit.PresentationUnitDefinition.FormationBehaviour;

		/// <summary>
		/// The old grid cell is cleared only if it still holds this pawn, so a cell another pawn
		/// has taken stays as it is. The new cell is claimed only when the grid exists.
		/// </summary>
		public void SetDummy(PresentationUnitFormationDummy dummy, bool updateAnimState = true)
		{
			PresentationUnitFormationDummy previousDummy = Dummy;
			Dummy = dummy;
			if (previousDummy != null && PresentationUnit.PawnsGrid[previousDummy.RowIndex][previousDummy.ColumnIndex] == this)
			{
				PresentationUnit.PawnsGrid[previousDummy.RowIndex][previousDummy.ColumnIndex] = null;
			}
			if (dummy != null && RecordPawnAnimationTimeline)
			{
				RecordAnimationEvent(AnimationEventType.SetDummy, dummy.name);
			}
			if (Dummy != null && PresentationUnit.PawnsGrid != null)
			{
				OnDummyCoordinatesChanged(updateAnimState);
			}
		}

		/// <summary>
		/// Puts the pawn into its grid cell and refreshes its formation info. The callback runs
		/// once, either through UpdateAnimationMetaState when updateAnimState applies, or directly
		/// below.
		/// </summary>
		public void OnDummyCoordinatesChanged(bool updateAnimState, PawnActionComplete uponCompletion = null)
		{
			PresentationUnit.PawnsGrid[Dummy.RowIndex][Dummy.ColumnIndex] = this;
			int invokesCallbackHere = 1;
			if (FormationBehaviour != null)
			{
				if (Dummy != null)
				{
					FormationAnimationInfo = PresentationUnit.GetFormationAnimationInfoFor(Dummy.RowIndex, Dummy.ColumnIndex);
					if (updateAnimState)
					{
						invokesCallbackHere = 0;
						UpdateAnimationMetaState(delay: false, uponCompletion);
					}
				}
				else
				{
					FormationAnimationInfo = FormationAnimationInfo.Empty;
				}
			}
			if (invokesCallbackHere != 0 && uponCompletion != null)
			{
				uponCompletion(this);
			}
		}

		/// <summary>
		/// 3D distance to the dummy; the default tolerance is 0.1.
		/// </summary>
		public bool IsOnDummy(float epsilon = 0.1f)
		{
			return Vector3.Distance(Transform.position, Dummy.Transform.position) <= epsilon;
		}

		public void TeleportToDummy()
		{
			Transform.position = Dummy.Transform.position;
			Transform.rotation = Dummy.Transform.rotation;
		}

		/// <summary>
		/// Marks the formation as broken and applies it now if the pawn is already free; otherwise
		/// OnUpdate applies it later.
		/// </summary>
		public void OnFormationUnitBroken()
		{
			breakFormationASAP = true;
			UpdateFormationBreaking();
		}

		/// <summary>
		/// A pawn can replace another only when it is alive, idle, listed as available for its
		/// side, and there are more pawns alive than left to kill. Alive 5 with 2 attackers and 2
		/// defenders left gives 5 &gt; 4, so true.
		/// </summary>
		public bool CanReplaceAnotherPawn()
		{
			if (IsDead || IsFighting || IsMoving())
			{
				return false;
			}
			PresentationUnitsFightData fightData = (PresentationUnit.PresentationEntityHolder as PresentationBattleUnit)?.FightData;
			if (fightData == null)
			{
				return true;
			}
			int aliveCount;
			List<PresentationPawn> availablePawns;
			if (ChoreographyRole == ChoreographyRoleType.Attacker)
			{
				aliveCount = fightData.AttackersAliveCount;
				availablePawns = fightData.AttackerAvailablePawns;
			}
			else
			{
				aliveCount = fightData.DefendersAliveCount;
				availablePawns = fightData.DefenderAvailablePawns;
			}
			if (!availablePawns.Contains(this))
			{
				return false;
			}
			return aliveCount > fightData.AttackersToKillRemaining + fightData.DefendersToKillRemaining;
		}

		/// <summary>
		/// False when the unit says no, while the unit's tile movement is in Setup or MoveLoop, or
		/// for an attacker in a combat-only formation while the unit is safe.
		/// </summary>
		public bool ShouldUseFormationBehaviour()
		{
			if (PresentationUnit == null || !PresentationUnit.ShouldUseFormationBehaviour(breakFormationASAP))
			{
				return false;
			}
			if (PresentationUnit.MoveAlongTilesState == Cyrotor.Mercury.Presentation.PresentationUnit.MoveAlongPathState.Setup || PresentationUnit.MoveAlongTilesState == Cyrotor.Mercury.Presentation.PresentationUnit.MoveAlongPathState.MoveLoop)
			{
				return false;
			}
			if (ChoreographyRole == ChoreographyRoleType.Attacker && FormationBehaviour.CombatFormationOnly && PresentationUnit.IsSafe)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// The dummy's local yaw minus 60 degrees per formation orientation step: a local yaw of
		/// 130 with index 2 gives 10.
		/// </summary>
		public int GetDummyAngleFormationOffset()
		{
			return (int)Dummy.Transform.localEulerAngles.y - 60 * PresentationUnit.FormationOrientationIndex;
		}

		/// <summary>
		/// Fights when ranged and not clashing, when in row 0 with an enemy and not in Peace, or
		/// whenever a fight sequence is set.
		/// </summary>
		private AnimationSubState GetAnimationSubStateDefault(bool hasEnemy)
		{
			bool shouldFight = false;
			if (PresentationUnit.PresentationEntityHolder.IsRangedUnit() && AnimationMetaState != AnimationMetaState.Clashing)
			{
				shouldFight = true;
			}
			else if (FormationRow == 0 && hasEnemy && AnimationMetaState != AnimationMetaState.Peace)
			{
				shouldFight = true;
			}
			else if (CurrentFightSequence != FightType.None)
			{
				shouldFight = true;
			}
			if (!shouldFight)
			{
				return AnimationSubState.NoFighting;
			}
			return AnimationSubState.Fighting;
		}

		/// <summary>
		/// Impact audio switches come from the choreography controller, which looks this pawn up as
		/// the attacker.
		/// </summary>
		bool IAlterationImpactInfoProvider.TryGetAlterationImpactInfo(out AlterationImpactInfo info)
		{
			return Presentation.PresentationChoreographyController.GetMaterialAudioSwitchesFromAttacker(this, out info.DefenderOutfitAudioSwitch, out info.AttackerWeaponAudioSwitch);
		}

		/// <summary>
		/// None when the movement machine does not exist.
		/// </summary>
		public PresentationUnit.MoveAlongPathState MoveAlongState
		{
			get
			{
				if (MovementFSM == null)
				{
					return PresentationUnit.MoveAlongPathState.None;
				}
				return MovementFSM.MoveAlongState;
			}
		}

		public float TotalPathProgressionPercent => MovementFSM.TotalPathProgressionPercent;

		public float TotalPathLength => MovementFSM.TotalPathLength;

		/// <summary>
		/// In battle, a running move is stopped first, and its pending callback fires before the
		/// new one is stored. A null uponCompletion keeps the previous callback. The move starts
		/// now or waits for OnUpdate.
		/// </summary>
		public void DoMoveAlongTiles(ref MoveAlongTiles movement, PawnActionComplete uponCompletion = null)
		{
			if (PresentationUnit.IsInBattle && MovementFSM.IsRunning)
			{
				StopMovement();
			}
			moveAlongTilesWaiting = movement;
			if (uponCompletion != null)
			{
				onMovementCompleted = uponCompletion;
			}
			StartMoveAlongTilesIfPossible();
		}

		/// <summary>
		/// Builds a two-point path from the pawn to its dummy, on the same cycle of the map, and
		/// moves along it. Completion goes through OnDoMoveTowardDummyCompleted, then
		/// OnMovementCompleted, then the caller.
		/// </summary>
		public void DoMoveTowardDummy(ref MoveTowardDummy moveTowardDummy, PawnActionComplete uponCompletion = null)
		{
			if (uponCompletion != null)
			{
				onMovementCompleted = uponCompletion;
			}
			moveTowardDummyInfo = moveTowardDummy;
			IsCharging = false;
			Vector3 position = Transform.position;
			Vector3 dummyPosition = Dummy.Transform.position;
			Presentation.PresentationWorldController.UnifyPositionCyclicity(position, ref dummyPosition);
			workingSmoothPoints.Clear();
			workingSmoothPoints.Add(position);
			workingSmoothPoints.Add(dummyPosition);
			Presentation.PresentationWorldController.UnifyPositionsCyclicity(position, workingSmoothPoints);
			// int.MaxValue means the pawn ends facing the dummy's yaw.
			int lookAtAngle = moveTowardDummy.LookAtAngle;
			if (lookAtAngle == int.MaxValue)
			{
				lookAtAngle = (int)Dummy.Transform.eulerAngles.y;
			}
			MoveAlongPoints movement = new MoveAlongPoints(workingSmoothPoints, moveTowardDummy.MovementType, moveTowardDummy.DelayAnimation, additionalDelayPerRow: false, forceMovement: false, moveTowardDummy.UseDummyAngle, moveTowardDummy.LookAtTarget, lookAtAngle)
			{
				MinDistanceMovementMultiplier = CoordinationUnitValues.MinDistanceReformationMultiplier,
				Epsilon = moveTowardDummy.Epsilon
			};
			DoMoveAlongPoints(ref movement, OnDoMoveTowardDummyCompleted);
		}

		/// <summary>
		/// A path shorter than the minimum distance times the multiplier becomes a rotation:
		/// HalfRadius 1 plus MinDistanceForMovement 0.5 gives 1.5, so a 1.2 path only rotates.
		/// Without a callback, OnMovementCompleted is used.
		/// </summary>
		public void DoMoveAlongPoints(ref MoveAlongPoints movement, PawnActionComplete uponCompletion = null)
		{
			if (movement.MinDistanceMovementMultiplier != 0f)
			{
				float pathLength = 0f;
				for (int pointIndex = movement.SmoothPoints.Count - 1; pointIndex > 0; pointIndex--)
				{
					pathLength += (movement.SmoothPoints[pointIndex - 1] - movement.SmoothPoints[pointIndex]).magnitude;
				}
				float minimumDistanceForMovement = GetMinimumDistanceForMovement(isCharge: false);
				if (pathLength < minimumDistanceForMovement * movement.MinDistanceMovementMultiplier)
				{
					DoRotateInsteadOfMovement(ref movement, uponCompletion);
					return;
				}
			}
			uponCompletion = uponCompletion ?? new PawnActionComplete(OnMovementCompleted);
			// Records whether this move belongs to the unit's tile movement.
			IsMovingAlongTiles = PresentationUnit.MoveAlongTilesState == Cyrotor.Mercury.Presentation.PresentationUnit.MoveAlongPathState.Setup || PresentationUnit.MoveAlongTilesState == Cyrotor.Mercury.Presentation.PresentationUnit.MoveAlongPathState.MoveLoop;
			// Copies the caller's points into the scratch list, unless they already are that list.
			if (workingSmoothPoints != movement.SmoothPoints)
			{
				workingSmoothPoints.Clear();
				workingSmoothPoints.AddRange(movement.SmoothPoints);
			}
			MovementFSM.Start(ref movement, uponCompletion);
		}

		/// <summary>
		/// Paths can be changed only while the movement is in Setup or MoveLoop.
		/// </summary>
		public bool CanModifyPath()
		{
			if (MoveAlongState != PresentationUnit.MoveAlongPathState.Setup)
			{
				return MoveAlongState == PresentationUnit.MoveAlongPathState.MoveLoop;
			}
			return true;
		}

		/// <summary>
		/// While the path can be changed, it is rebuilt with a forward point and replaced in
		/// flight. Otherwise a new tile move is started.
		/// </summary>
		public void ChangeMoveTiles(PresentationUnitMovementData[] presentationUnitMovementDatas, int finalFormationAngle)
		{
			IsCharging = PresentationUnit.IsCharging;
			if (CanModifyPath())
			{
				finalFormationAngle = ComputeFinalMovementAngle(finalFormationAngle, presentationUnitMovementDatas, PresentationUnit.IsMoveAndAttack);
				ComputeSmoothPoints(presentationUnitMovementDatas, finalFormationAngle, addForwardPoint: true, 0);
				MovementFSM.OverwritePath(workingSmoothPoints, finalFormationAngle);
			}
			else
			{
				MoveAlongTiles movement = new MoveAlongTiles(presentationUnitMovementDatas, PresentationUnit.MovementType, finalFormationAngle, additionalDelayPerRow: false);
				DoMoveAlongTiles(ref movement);
			}
		}

		/// <summary>
		/// Ignored, without calling uponCompletion, when the path cannot be changed.
		/// </summary>
		public void AppendPath(List<Vector3> newPoints, Transform forcedFinalLookAtTarget = null, int forcedFinalAngle = int.MaxValue, PawnActionComplete uponCompletion = null, bool smoothMergePath = true)
		{
			if (CanModifyPath())
			{
				MovementFSM.AppendPath(newPoints, forcedFinalLookAtTarget, forcedFinalAngle, uponCompletion, smoothMergePath);
			}
		}

		/// <summary>
		/// Ignored when the path cannot be changed; no final angle is forced.
		/// </summary>
		public void OverwritePath(List<Vector3> newPoints)
		{
			if (CanModifyPath())
			{
				MovementFSM.OverwritePath(newPoints, int.MaxValue);
			}
		}

		/// <summary>
		/// Handler for another pawn's PawnDeath. It unsubscribes itself, then stops this pawn's
		/// movement.
		/// </summary>
		public void OnOtherPawnDeath(PresentationPawn otherPawn)
		{
			if (otherPawn != null)
			{
				otherPawn.PawnDeath -= OnOtherPawnDeath;
			}
			StopMovement();
		}

		/// <summary>
		/// Goes through the normal completion path, so a pending callback fires even though the
		/// move was cut short.
		/// </summary>
		public void StopMovement()
		{
			MovementFSM.Stop();
			OnMovementCompleted(this);
		}

		/// <summary>
		/// Sum of the segment lengths of the movement machine's smooth points; 0 with fewer than
		/// two points.
		/// </summary>
		public float GetPathLength()
		{
			float pathLength = 0f;
			for (int i = 1; i < MovementFSM.SmoothPoints.Count; i++)
			{
				Vector3 previousPoint = MovementFSM.SmoothPoints[i - 1];
				Vector3 point = MovementFSM.SmoothPoints[i];
				pathLength += (point - previousPoint).magnitude;
			}
			return pathLength;
		}

		/// <summary>
		/// Path length times the fraction still to go: 10 at 0.3 progress leaves 7.
		/// </summary>
		public float GetMovementDistanceRemaining()
		{
			return MovementFSM.TotalPathLength * (1f - MovementFSM.TotalPathProgressionPercent);
		}

		/// <summary>
		/// Last smooth point, brought onto the pawn's cycle of the map, or the pawn's own position
		/// when there is no path. It is flattened when elevation is not wanted.
		/// </summary>
		public Vector3 GetCurrentDestinationPoint(bool useElevation)
		{
			Vector3 position;
			if (MovementFSM.SmoothPoints != null && MovementFSM.SmoothPoints.Count > 0)
			{
				position = MovementFSM.SmoothPoints[MovementFSM.SmoothPoints.Count - 1];
				Presentation.PresentationWorldController.UnifyPositionCyclicity(Transform.position, ref position);
			}
			else
			{
				position = Transform.position;
			}
			if (!useElevation)
			{
				PawnHelper.Flatten(ref position);
			}
			return position;
		}

		/// <summary>
		/// HalfRadius plus the choreography minimum for a charge or a move: 1 + 0.5 gives 1.5.
		/// </summary>
		public float GetMinimumDistanceForMovement(bool isCharge)
		{
			float minimumDistance = HalfRadius;
			if (isCharge)
			{
				minimumDistance += Presentation.PresentationChoreographyController.MinDistanceForCharge;
			}
			else
			{
				minimumDistance += Presentation.PresentationChoreographyController.MinDistanceForMovement;
			}
			return minimumDistance;
		}

		public void SetMovementLockStatus(MovementLockType movementLockStatus)
		{
			if (MovementLock != movementLockStatus)
			{
				MovementLock = movementLockStatus;
			}
		}

		/// <summary>
		/// Waits while any movement is active or the pawn is fighting. Otherwise it builds the path
		/// from the queued tiles and the final angle, then starts a forced move.
		/// </summary>
		private void StartMoveAlongTilesIfPossible()
		{
			if (MoveAlongState != PresentationUnit.MoveAlongPathState.None || IsFighting)
			{
				return;
			}
			ref MoveAlongTiles waitingMovement = ref moveAlongTilesWaiting;
			IsMovingAlongTiles = true;
			IsCharging = PresentationUnit.IsCharging;
			int finalAngle = ComputeFinalMovementAngle(waitingMovement.FinalFormationAngle, waitingMovement.PresentationUnitMovementData, PresentationUnit.IsMoveAndAttack);
			ComputeSmoothPoints(waitingMovement.PresentationUnitMovementData, finalAngle, addForwardPoint: false, waitingMovement.StartingIndex);
			MoveAlongPoints movement = new MoveAlongPoints(workingSmoothPoints, waitingMovement.MovementType, useDelay: false, waitingMovement.AdditionalDelayPerRow, forceMovement: true, useDummyAngle: false, null, finalAngle);
			DoMoveAlongPoints(ref movement, OnMovementCompleted);
			// Cleared after starting, so OnUpdate does not start it again.
			moveAlongTilesWaiting.Clear();
		}

		/// <summary>
		/// int.MaxValue takes the last tile's AngleEnd, so the array must not be empty. Non-attack
		/// moves add the dummy offset: 120 + 10 gives 130.
		/// </summary>
		private int ComputeFinalMovementAngle(int finalFormationAngle, PresentationUnitMovementData[] movementDatas, bool isAttackMovement)
		{
			int finalAngle = finalFormationAngle;
			if (finalAngle == int.MaxValue)
			{
				finalAngle = movementDatas[movementDatas.Length - 1].AngleEnd;
			}
			if (!isAttackMovement)
			{
				finalAngle += GetDummyAngleFormationOffset();
			}
			return finalAngle;
		}

		/// <summary>
		/// Faces the look-at target first, else the final angle, else the dummy's yaw, else just
		/// calls back. A Locked movement then becomes LockedAndWaiting.
		/// </summary>
		private void DoRotateInsteadOfMovement(ref MoveAlongPoints movement, PawnActionComplete uponCompletion = null)
		{
			if (movement.FinalLookAtTarget != null)
			{
				// Current local yaw plus the signed flat angle from forward to the target.
				float y = Transform.localEulerAngles.y + Vector3.SignedAngle(Transform.forward, PawnHelper.Flatten(movement.FinalLookAtTarget.position - Transform.position), Vector3.up);
				Rotate rotate = new Rotate(y, useDummyAngle: false, movement.UseDelay, fastRotation: false, movement.Epsilon);
				DoRotate(ref rotate, uponCompletion);
			}
			else if (movement.FinalAngle != int.MaxValue)
			{
				Rotate rotate = new Rotate(movement.FinalAngle, movement.UseDummyAngle, movement.UseDelay, fastRotation: false, movement.Epsilon);
				DoRotate(ref rotate, uponCompletion);
			}
			else if (movement.UseDummyAngle)
			{
				Rotate rotate = new Rotate(Dummy.Transform.eulerAngles.y, movement.UseDummyAngle, movement.UseDelay, false, movement.Epsilon);
				DoRotate(ref rotate, uponCompletion);
			}
			else
			{
				uponCompletion?.Invoke(this);
			}
			if (MovementLock == MovementLockType.Locked)
			{
				SetMovementLockStatus(MovementLockType.LockedAndWaiting);
			}
		}

		/// <summary>
		/// Reads the request flags, then clears the request before any callback can start a new
		/// one.
		/// </summary>
		private void OnDoMoveTowardDummyCompleted(PresentationPawn pawn)
		{
			bool updateMetaStateAfter = moveTowardDummyInfo.UpdateMetaStateAfter;
			bool delayAnimation = moveTowardDummyInfo.DelayAnimation;
			moveTowardDummyInfo = MoveTowardDummy.Empty;
			if (updateMetaStateAfter)
			{
				UpdateAnimationMetaState(delayAnimation, OnMovementCompleted);
			}
			else
			{
				OnMovementCompleted(this);
			}
		}

		/// <summary>
		/// Starting begins the free event and tells the audio module. Stopping undoes only what was
		/// started, so repeated stops from Release and OnDisable are harmless.
		/// </summary>
		private void OnMovementAnimationStartChanged(bool start)
		{
			if (start)
			{
				if (MainSubPawn != null)
				{
					MainSubPawn.StartFreeEvent(MovementFreeEventHash);
					startedMovementFreeEvent = true;
				}
				if (UnitAudioModule.Instance != null)
				{
					playStopAudioEvent = UnitAudioModule.Instance.OnPawnMovementChanged(this, true);
				}
				return;
			}
			if (startedMovementFreeEvent && MainSubPawn != null)
			{
				MainSubPawn.StopFreeEvent(MovementFreeEventHash);
				startedMovementFreeEvent = false;
			}
			if (playStopAudioEvent && UnitAudioModule.Instance != null)
			{
				UnitAudioModule.Instance.OnPawnMovementChanged(this, false);
				playStopAudioEvent = false;
			}
		}

		/// <summary>
		/// The caller's callback is read and cleared before it is invoked, so a callback that issues
		/// a new move keeps that move's own callback.
		/// </summary>
		private void OnMovementCompleted(PresentationPawn pawn)
		{
			IsMovingAlongTiles = false;
			UnitSpeedMultiplier = 1f;
			workingSmoothPoints.Clear();
			if (onMovementCompleted != null)
			{
				PawnActionComplete uponCompletion = onMovementCompleted;
				onMovementCompleted = null;
				uponCompletion(this);
			}
		}

		/// <summary>
		/// Builds the path: the pawn's position, an optional forward point, then each tile end
		/// moved to this dummy's theoretical spot at that tile's angle. The list is then brought
		/// onto one cycle of the map and smoothed.
		/// </summary>
		private void ComputeSmoothPoints(PresentationUnitMovementData[] unitPresentationUnitMovementData, int finalFormationAngle, bool addForwardPoint, int startingIndex)
		{
			workingSmoothPoints.Clear();
			Vector3 position = Transform.position;
			workingSmoothPoints.Add(position);
			if (addForwardPoint)
			{
				Vector3 forwardPoint = position + Transform.forward * Presentation.PresentationChoreographyController.PathPawnForwardCoefficient;
				workingSmoothPoints.Add(forwardPoint);
			}
			int movementDataCount = unitPresentationUnitMovementData.Length;
			for (int i = startingIndex; i < movementDataCount; i++)
			{
				Vector3 pointEnd = unitPresentationUnitMovementData[i].PointEnd;
				pointEnd = Dummy.GetTheoreticalPosition(pointEnd, unitPresentationUnitMovementData[i].AngleEnd);
				workingSmoothPoints.Add(pointEnd);
			}
			if (finalFormationAngle != int.MaxValue && PresentationUnit.ShouldFaceEnemyAfterMovement())
			{
				// Heading from the angle, where 0 is +Z and 90 is +X. At 90 with push-back
				// distance 2, the point goes 2 units along -X from the end, just before it.
				Vector3 finalHeading = new Vector3(Mathf.Sin((float)finalFormationAngle * Mathf.Deg2Rad), 0f, Mathf.Cos((float)finalFormationAngle * Mathf.Deg2Rad));
				Vector3 pushBackPoint = workingSmoothPoints[workingSmoothPoints.Count - 1] - finalHeading * Presentation.PresentationChoreographyController.FaceOffPushBackDistance;
				workingSmoothPoints.Insert(workingSmoothPoints.Count - 1, pushBackPoint);
			}
			Presentation.PresentationWorldController.UnifyPositionsCyclicity(position, workingSmoothPoints);
			Presentation.PresentationChoreographyController.SmoothCurve(workingSmoothPoints);
		}

		/// <summary>
		/// Uses the pawn's own projectile speed, else the manager's default projectile speed, else
		/// a fixed value. In battle it is multiplied by the timescale: 20 at timescale 2 gives 40.
		/// </summary>
		public float GetProjectileSpeed()
		{
			float speed;
			if (projectileSpeed > 0f)
			{
				speed = projectileSpeed;
			}
			else if (PresentationProjectileManager.Instance != null && PresentationProjectileManager.Instance.DefaultProjectile != null)
			{
				speed = PresentationProjectileManager.Instance.DefaultProjectile.Speed;
			}
			else
			{
				speed = 15f;
			}
			if (PresentationUnit.IsInBattle)
			{
				speed *= PresentationUnit.PresentationEntityHolder.GetTimescale();
			}
			return speed;
		}

		/// <summary>
		/// Finds the impact point, flight time and material for a ranged shot. The first valid pawn
		/// target is used first, then the target unit, the district, and finally the opposing
		/// battle unit. The pawn's ranged sequence is told of the shot and the ProjectileSent event
		/// is raised.
		/// </summary>
		FireProjectileInfo IAlterationFireProjectileInfoProvider.GetFireProjectileInfo(ProjectileAsset projectile, AlterationController alterationController, ref Vector3 startPosition, ref Vector3 startDirection)
		{
			if (Presentation.PresentationChoreographyController == null || IsDead)
			{
				return FireProjectileInfo.Zero;
			}
			if (RecordPawnAnimationTimeline)
			{
				RecordAnimationEvent(AnimationEventType.FireProjectile, null);
			}
			if (!Presentation.PresentationChoreographyController.RangedFightSequencesByPawn.TryGetValue(this, out var value))
			{
				Diagnostics.Log("In a Fire projectile alteration, there is no PawnRangedFightSequence associated with " + base.name);
				return FireProjectileInfo.Zero;
			}
			if (value.Targets == null && value.TargetUnit == null && value.TargetDistrictPosition == WorldPosition.Invalid)
			{
				Diagnostics.LogWarning("In a Fire projectile alteration, there is no valid target associated with " + base.name);
				return FireProjectileInfo.Zero;
			}
			bool isMiss = value.Miss;
			float projectileSpread = value.ProjectileSpread;
			PresentationPawn[] targets = value.Targets;
			float flightSpeed = GetProjectileSpeed();
			Vector3 impactPosition;
			WorldPosition worldPosition = WorldPosition.Invalid;
			// Starts at float.MinValue, so the Max over water ignores it when no target height is
			// known.
			float impactHeight = float.MinValue;
			float time = 0f;
			PresentationPawn presentationPawn = null;
			if (targets != null && targets.Length != 0 && targets[0]?.MainSubPawn?.Transform != null)
			{
				presentationPawn = targets[0];
				Vector3 hitPointLocal = projectile.HitPoint(isMiss, projectileSpread, ref presentationPawn.ProjectileLocalBounds);
				impactPosition = presentationPawn.MainSubPawn.Transform.TransformPoint(hitPointLocal);
				worldPosition = presentationPawn.PresentationUnit.WorldPosition;
				impactHeight = presentationPawn.Transform.position.y;
				if (presentationPawn.IsMoving())
				{
					// For a moving target, aims where it will be. flightSpeed and time come back
					// from the interception call.
					Vector3 interceptionPoint = PawnHelper.ComputeProjectileInterceptionPoint(presentationPawn, impactPosition, startPosition, ref flightSpeed, out time, 0.1f);
					impactPosition = new Vector3(interceptionPoint.x, impactPosition.y, interceptionPoint.z);
				}
			}
			else
			{
				if (value.TargetUnit != null)
				{
					presentationPawn = value.TargetUnit.Pawns?[0];
					worldPosition = value.TargetUnit.WorldPosition;
					impactHeight = value.TargetUnit.GetPawnsAverageHeight();
				}
				else if (value.TargetDistrictPosition != WorldPosition.Invalid)
				{
					worldPosition = value.TargetDistrictPosition;
				}
				else if (PresentationUnit.PresentationEntityHolder is PresentationBattleUnit presentationBattleUnit && presentationBattleUnit.FightData != null)
				{
					PresentationBattleUnit opposingBattleUnit = ((presentationBattleUnit.FightData.AttackerBattleUnit == presentationBattleUnit) ? presentationBattleUnit.FightData.DefenderBattleUnit : presentationBattleUnit.FightData.AttackerBattleUnit);
					if (opposingBattleUnit != null)
					{
						worldPosition = opposingBattleUnit.WorldPosition;
					}
				}
				if (worldPosition.IsWorldPositionValid())
				{
					impactPosition = projectile.HitPoint(projectileSpread) + worldPosition.ToVector3(true);
				}
				else
				{
					Diagnostics.LogWarning("In a Fire projectile alteration, no valid target position associated with " + base.name);
					return FireProjectileInfo.Zero;
				}
			}
			Presentation.PresentationWorldController.UnifyPositionCyclicity(startPosition, ref impactPosition);
			OffsetCoords hexagonOffsetCoords = worldPosition.ToHexagonOffsetCoords().GetCycled(Presentation.WorldMapProvider.MapWidth, Presentation.WorldMapProvider.MapHeight);
			// Over water, the impact is raised to at least the tile height plus 0.4 and the target
			// height, and to at least the sea height on non-lake tiles. It is never lowered.
			if (Presentation.PresentationWorldController.IsPositionInWater(worldPosition))
			{
				float waterImpactHeight = Mathf.Max(Presentation.PresentationWorldController.GetWorldPositionInUnityWorld(worldPosition, true).y + ProjectileTileToWaterHeight, impactHeight);
				if (!Presentation.WorldMapProvider.WorldMapTerrainTypeProvider.IsLake(hexagonOffsetCoords))
				{
					waterImpactHeight = Mathf.Max(waterImpactHeight, ProjectileSeaHeight);
				}
				if (waterImpactHeight > impactPosition.y)
				{
					impactPosition.y = waterImpactHeight;
				}
			}
			// Without an interception time, time is distance over speed: 30 at 15 gives 2 seconds.
			if (time == 0f)
			{
				time = (startPosition - impactPosition).magnitude / flightSpeed;
			}
			FireProjectileInfo result = FireProjectileInfo.Zero;
			result.FlightDuration = time;
			result.Position = impactPosition;
			// A miss or a shot with no target pawn hits water when the tile is below shore
			// elevation or is a lake, and ground otherwise.
			if (isMiss || presentationPawn == null)
			{
				float shoreElevation = TerrainHexagonMath.HexElevationStepToTerrainElevation(TerrainHexagonMath.ShoreElevationStep);
				bool isBelowShore = Presentation.WorldMapProvider.WorldMapElevationProvider.GetElevation(hexagonOffsetCoords) < shoreElevation;
				bool isLake = Presentation.WorldMapProvider.WorldMapTerrainTypeProvider.IsLake(hexagonOffsetCoords);
				result.ImpactMaterial = (isBelowShore || isLake) ? ProjectileAsset.WaterMaterial : ProjectileAsset.GroundMaterial;
			}
			else
			{
				result.ImpactMaterial = Presentation.PresentationChoreographyController.GetImpactMaterial(presentationPawn);
			}
			value.OnProjectileSent(time, impactPosition);
			this.ProjectileSent?.Invoke(time);
			return result;
		}

		public bool IsTurning
		{
			get
			{
				if (RotationFSM != null)
				{
					return RotationFSM.IsRunning;
				}
				return false;
			}
		}

		/// <summary>
		/// Immobile pawns only call back. The target is given as model yaw plus the shortest signed
		/// difference, so the turn takes the short way: 350 to 10 gives a delta of 20, so 370.
		/// </summary>
		public void DoRotate(ref Rotate rotate, PawnActionComplete uponCompletion = null)
		{
			if (!IsImmobile)
			{
				rotate.ModelAngleWorld = Transform.eulerAngles.y;
				if (rotate.UseDummyAngle)
				{
					rotate.ModelAngleWorld += GetDummyAngleFormationOffset();
				}
				rotate.DeltaAngleWorld = Mathf.DeltaAngle(rotate.ModelAngleWorld, rotate.TargetAngleWorld);
				SetAngleToLook(rotate.ModelAngleWorld + rotate.DeltaAngleWorld, rotate.Epsilon, rotate.Delay, rotate.Policy, uponCompletion);
			}
			else
			{
				uponCompletion?.Invoke(this);
			}
		}

		public void DoRotateToDummy(bool delay, float epsilon = 10f, RotationAnimationPolicy policy = RotationAnimationPolicy.Unset, PawnActionComplete uponCompletion = null)
		{
			// The dummy's world yaw is used as it is, without the formation offset; the default
			// tolerance is 10.
			float y = Dummy.Transform.eulerAngles.y;
			Rotate rotate = new Rotate(y, useDummyAngle: false, delay, fastRotation: false, epsilon, policy);
			DoRotate(ref rotate, uponCompletion);
		}

		public int SetDirectionToLook(Vector3 direction, float angleEpsilon, bool addDelay, RotationAnimationPolicy policy = RotationAnimationPolicy.Unset, PawnActionComplete allStepsCompleted = null)
		{
			return RotationFSM.StartDirectionToLook(direction, angleEpsilon, addDelay, SubPawns, policy, allStepsCompleted);
		}

		public int SetPositionToLook(Vector3 position, float angleEpsilon, bool addDelay, RotationAnimationPolicy policy = RotationAnimationPolicy.Unset, PawnActionComplete allStepsCompleted = null)
		{
			// The flat direction is measured from the rotation machine's reference transform.
			Vector3 direction = PawnHelper.Flatten(position - RotationFSM.TransformToComputeFrom.position);
			return SetDirectionToLook(direction, angleEpsilon, addDelay, policy, allStepsCompleted);
		}

		public int SetAngleToLook(float angle, float angleEpsilon, bool addDelay, RotationAnimationPolicy policy = RotationAnimationPolicy.Unset, PawnActionComplete allStepsCompleted = null)
		{
			// Converts the yaw to a flat direction: 0 gives +Z and 90 gives +X.
			Vector3 direction = new Vector3(Mathf.Sin((float)Math.PI / 180f * angle), 0f, Mathf.Cos((float)Math.PI / 180f * angle));
			return SetDirectionToLook(direction, angleEpsilon, addDelay, policy, allStepsCompleted);
		}

		public int SetPawnToLook(PresentationPawn lookPawn, float angleEpsilon, RotationAnimationPolicy policy = RotationAnimationPolicy.Unset, PawnActionComplete allStepsCompleted = null)
		{
			return RotationFSM.StartPawnToLook(lookPawn, angleEpsilon, SubPawns, policy, allStepsCompleted);
		}

		/// <summary>
		/// Snaps every rotation transform other than the pawn's root to the root's angles at once.
		/// </summary>
		public void ResetRotationTransformInstant()
		{
			for (int i = 0; i < rotationTransformInfos.Length; i++)
			{
				RotationTransformInfo rotationTransformInfo = rotationTransformInfos[i];
				if (rotationTransformInfo.RotationTransform != Transform)
				{
					rotationTransformInfo.RotationTransform.eulerAngles = Transform.eulerAngles;
				}
			}
		}

		/// <summary>
		/// Turns the rotation transforms back to the root's yaw, unless the root is the only
		/// rotation transform.
		/// </summary>
		public void DoResetRotationTransform(PawnActionComplete uponCompletion = null)
		{
			if (rotationTransformInfos.Length != 1 || !(rotationTransformInfos[0].RotationTransform == Transform))
			{
				SetAngleToLook(Transform.eulerAngles.y, Presentation.PresentationChoreographyController.LookAtPawnDeltaAngle, addDelay: false, RotationAnimationPolicy.Unset, uponCompletion);
			}
		}

		/// <summary>
		/// None stops any running rotation; any other value stops only a rotation of that type.
		/// </summary>
		public void StopRotation(PawnRotationType rotationType = PawnRotationType.None)
		{
			if (RotationFSM.IsRunning && (rotationType == PawnRotationType.None || RotationFSM.RotationType == rotationType))
			{
				RotationFSM.Stop();
			}
		}

		/// <summary>
		/// Flat direction to the target, rotated by the unit's facing offset. The offset is applied
		/// against the sign of the angle from forward: offset 20 with a target 50 degrees right
		/// gives 30.
		/// </summary>
		public Vector3 GetFacingDirection(Vector3 target)
		{
			Vector3 facingDirection = PawnHelper.Flatten(target - Transform.position);
			int facingAngleOffset = PresentationUnit.PresentationUnitDefinition.FacingAngleOffset;
			if (facingAngleOffset != 0)
			{
				int signedAngle = (int)Vector3.SignedAngle(Transform.forward, facingDirection, Vector3.up);
				float offsetSign = ((Mathf.Abs(signedAngle) > 180) ? Mathf.Sign(signedAngle) : (0f - Mathf.Sign(signedAngle)));
				facingDirection = Matrix4x4.Rotate(Quaternion.Euler((float)facingAngleOffset * offsetSign * Vector3.up)) * facingDirection;
			}
			return facingDirection;
		}

		/// <summary>
		/// Raised by TriggerDeath; OnOtherPawnDeath is written to subscribe to it. Release clears
		/// every subscriber.
		/// </summary>
		public event PawnActionComplete PawnDeath;

		/// <summary>
		/// None or Pending count as fighting only while locked by choreography; any other fight
		/// type always counts.
		/// </summary>
		public bool IsFighting
		{
			get
			{
				if (CurrentFightSequence == FightType.None || CurrentFightSequence == FightType.Pending)
				{
					return IsLockedByChoreography;
				}
				return true;
			}
		}

		/// <summary>
		/// Asks the holder; false when there is no unit or no holder.
		/// </summary>
		public bool IsImmobile
		{
			get
			{
				if (PresentationUnit?.PresentationEntityHolder != null)
				{
					return PresentationUnit.PresentationEntityHolder.IsImmobileUnit();
				}
				return false;
			}
		}

		/// <summary>
		/// Indexed by the unit's empire index, so the pawn must have a unit.
		/// </summary>
		public EmpireInfo EmpireInfo => Snapshots.GameSnapshot.PresentationData.EmpireInfo[PresentationUnit.EmpireIndex];

		public bool IsCavalry
		{
			get
			{
				if (PresentationUnit == null)
				{
					return false;
				}
				return PresentationUnit.IsCavalryUnit();
			}
		}

		/// <summary>
		/// Needs both a ranged weapon on the definition and a ranged holder unit.
		/// </summary>
		public bool IsRangedPawn
		{
			get
			{
				if (Definition == null || PresentationUnit == null || PresentationUnit.PresentationEntityHolder == null)
				{
					return false;
				}
				return Definition.HasRangeWeapon && PresentationUnit.PresentationEntityHolder.IsRangedUnit();
			}
		}

		/// <summary>
		/// Raised with the flight time each time GetFireProjectileInfo sends a projectile.
		/// </summary>
		public event Action<float> ProjectileSent;

		/// <summary>
		/// Without a unit, each read builds a new generator seeded with 0, so each read starts the
		/// same sequence.
		/// </summary>
		public System.Random Random
		{
			get
			{
				if (PresentationUnit != null)
				{
					return PresentationUnit.Random;
				}
				return new System.Random(0);
			}
		}

		/// <summary>
		/// Changes only on pawns where some sub pawn has Charge capability; the others always read
		/// false.
		/// </summary>
		public bool IsCharging
		{
			get
			{
				return isCharging;
			}
			set
			{
				if (isCharging != value && (AnimationCapabilitiesAny & PawnAnimationCapability.Charge) != 0)
				{
					isCharging = value;
					if (RecordPawnAnimationTimeline)
					{
						RecordAnimationEvent(AnimationEventType.SetIsCharging, value);
					}
				}
			}
		}

		/// <summary>
		/// Creates the pawn with a new id. Sub pawn 0 comes from the pawn definition, then one sub
		/// pawn per secondary definition; null definitions are logged and skipped. With 3 secondary
		/// definitions, one null, the array shrinks from 4 to 3 with no gaps.
		/// </summary>
		public static PresentationPawn InstantiatePawn(PresentationPawn pawnPrefab, Transform transform, PresentationPawnDefinition pawnDefinition, PresentationUnit unit, PresentationUnitFormationDummy dummy, bool initializeAudio)
		{
			PresentationPawn presentationPawn = UnityEngine.Object.Instantiate(pawnPrefab, transform);
			presentationPawn.PawnId = nextPawnId++;
			// OnInstantiate sets Transform, which the chariot pivot below is parented to.
			presentationPawn.OnInstantiate();
			int subPawnDefinitionCount = pawnDefinition.SubPawnDefinitions?.Length ?? 0;
			PresentationSubPawn[] createdSubPawns = new PresentationSubPawn[subPawnDefinitionCount + 1];
			createdSubPawns[0] = PresentationSubPawn.CreateSubPawn(pawnDefinition, presentationPawn, unit, 0, pawnDefinition.Offset, initializeAudio);
			if (pawnDefinition.SubPawnComposition == PresentationPawnDefinition.SubPawnCompositionType.WithBending)
			{
				GameObject chariotPivotObject = new GameObject("ChariotPivot");
				presentationPawn.ChariotPivot = chariotPivotObject.transform;
				presentationPawn.ChariotPivot.parent = presentationPawn.Transform;
				presentationPawn.ChariotPivot.localPosition = Vector3.zero;
				presentationPawn.ChariotPivot.localEulerAngles = Vector3.zero;
				presentationPawn.HasBendingCapability = true;
			}
			int subPawnIndex = 1;
			for (int i = 0; i < subPawnDefinitionCount; i++)
			{
				SubPawnDefinitionWithOffset subPawnDefinitionWithOffset = pawnDefinition.SubPawnDefinitions[i];
				PresentationSecondaryPawnDefinition definition = subPawnDefinitionWithOffset.Definition;
				if (definition == null)
				{
					Diagnostics.LogError($"{pawnDefinition.name}'s subpawn definition at index {i} is null");
					Array.Resize(ref createdSubPawns, createdSubPawns.Length - 1);
					continue;
				}
				createdSubPawns[subPawnIndex] = PresentationSubPawn.CreateSubPawn(definition, presentationPawn, unit, subPawnIndex, subPawnDefinitionWithOffset.Offset, initializeAudio);
				subPawnIndex++;
			}
			presentationPawn.Initialize(unit, dummy, pawnDefinition, createdSubPawns);
			return presentationPawn;
		}

		/// <summary>
		/// The order matters: RegisterSubPawns picks the collider that HalfRadius uses, SetDummy
		/// runs before the pawn is placed on the dummy, and CreateAnimationFSM needs the registered
		/// capabilities. IsLoaded is set last, so OnUpdate does nothing until then.
		/// </summary>
		public void Initialize(PresentationUnit unit, PresentationUnitFormationDummy dummy, PresentationPawnDefinition definition, PresentationSubPawn[] subPawns)
		{
			Definition = definition;
			PresentationUnit = unit;
			CoordinationUnitValues = unit.PresentationUnitDefinition.CoordinationValues;
			canRecordAnimStateEvent = Cyrotor.Framework.Application.Version.Accessibility <= Cyrotor.Framework.Accessibility.Alpha;
			base.gameObject.layer = Cyrotor.Mercury.Fx.Rendering.RenderPipelineUtilities.PresentationPawnOpaqueLayer;
			RegisterSubPawns(subPawns);
			int allSubPawnCount = SubPawns.Length;
			for (int i = 0; i < allSubPawnCount; i++)
			{
				PresentationPawnAbstractDefinition presentationPawnDefinition = SubPawns[i].PresentationPawnDefinition;
				if (presentationPawnDefinition.AnimationCapabilityProfile == PawnAnimationCapabilityProfileType.LargeAnimal || presentationPawnDefinition.AnimationCapabilityProfile == PawnAnimationCapabilityProfileType.HugeAnimal)
				{
					IsAnimal = true;
				}
				else if (presentationPawnDefinition.AnimationCapabilityProfile == PawnAnimationCapabilityProfileType.Chariot)
				{
					IsChariot = true;
				}
			}
			if (SphereCollider == null)
			{
				Diagnostics.LogWarning($"{this} has no collider");
				HalfRadius = 1f;
			}
			else
			{
				// A radius of 4 gives 2, which is above 1.5 and so avoids static rotation.
				HalfRadius = SphereCollider.radius / 2f;
			}
			AvoidPawnFacingStaticRotation = definition.SubPawnComposition != 0 || HalfRadius > 1.5f;
			// Heroes made of one sub pawn with a small radius may rotate in place;
			// ForceAllowUnitFacingStaticRotation lets any pawn do so.
			AvoidUnitFacingStaticRotation = (AvoidPawnFacingStaticRotation || Definition.AnimationCapabilityProfile != PawnAnimationCapabilityProfileType.Hero) && !Definition.ForceAllowUnitFacingStaticRotation;
			SetDummy(dummy, updateAnimState: false);
			Transform.position = Dummy.Transform.position;
			Transform.rotation = Dummy.Transform.rotation;
			InitializeAudio();
			InitializeAnimations();
			// Aerial units drop the elevation companion. The others set it to naval or land, load
			// it, and share its request index with every sub pawn.
			if (terrainElevationResolverCompanion != null && PresentationUnit != null)
			{
				if (PresentationUnit.IsAerial)
				{
					UnityEngine.Object.Destroy(terrainElevationResolverCompanion);
					terrainElevationResolverCompanion = null;
				}
				else
				{
					terrainElevationResolverCompanion.ResolutionType = (PresentationUnit.IsNaval ? TerrainElevationResolverCompanion.ResolutionTypeEnum.Naval : TerrainElevationResolverCompanion.ResolutionTypeEnum.Land);
					terrainElevationResolverCompanion.enabled = true;
					terrainElevationResolverCompanion.LoadIFN();
					int requestIndex = terrainElevationResolverCompanion.RequestIndex;
					for (int j = 0; j < allSubPawnCount; j++)
					{
						subPawns[j].SetTerrainElevationResolverRequestIndex(requestIndex);
					}
				}
			}
			CreateAnimationFSM();
			SetAliveFreeEvent(isAlive: true);
			IsLoaded = true;
		}

		/// <summary>
		/// Caches the transform and marks the pawn alive. The debug path line is shown only while
		/// the path-finding cheat is on.
		/// </summary>
		public void OnInstantiate()
		{
			Transform = base.transform;
			IsDead = false;
			if (LineRenderer != null && BattleDebug.GetCheat(BattleCheatType.DebugPathFinding))
			{
				LineRenderer.enabled = true;
			}
		}

		/// <summary>
		/// Stops the movement event, releases the sub pawns that still exist, and resets every
		/// field to its freshly built value. It clears the state machines and destroys the game
		/// object unless it is already destroyed.
		/// </summary>
		public void Release()
		{
			OnMovementAnimationStartChanged(start: false);
			for (int i = 0; i < SubPawnCount; i++)
			{
				PresentationSubPawn presentationSubPawn = SubPawns[i];
				if (presentationSubPawn != null && presentationSubPawn.gameObject != null)
				{
					SubPawns[i].Release();
				}
			}
			IsDead = true;
			PresentationUnit = null;
			Definition = null;
			Dummy = null;
			SubPawns = null;
			this.PawnDeath = null;
			MainSubPawn = null;
			FighterSubPawns = null;
			deathAnimationStarted = null;
			doFaceEnemy_EnemyUnit = null;
			doFaceEnemy_UponCompletion = null;
			doProtectWhenEnemyIsNear_TargetPawn = null;
			doProtectWhenEnemyIsNear_TargetBattleUnit = null;
			doProtectWhenEnemyIsNear_UponCompletion = null;
			onMovementCompleted = null;
			this.ProjectileSent = null;
			rotationTransformInfos = null;
			SubPawnCount = 0;
			RLUDS = RLUDSFlag.None;
			CurrentFightSequence = FightType.None;
			ChoreographyRole = ChoreographyRoleType.None;
			AvoidUnitFacingStaticRotation = false;
			AvoidPawnFacingStaticRotation = false;
			IsLoaded = false;
			IsAnimal = false;
			IsChariot = false;
			HasBendingCapability = false;
			isCharging = false;
			AnimationMetaState = AnimationMetaState.InitialValue;
			AnimationSubStateFighting = false;
			AnimationCapabilitiesAny = PawnAnimationCapability.None;
			AnimationCapabilitiesAll = PawnAnimationCapability.None;
			AnimationCapabilitiesAnyFighter = PawnAnimationCapability.None;
			AnimationCapabilitiesAllFighters = PawnAnimationCapability.None;
			FighterSubPawnsCount = 0;
			IdleTag = 0;
			MoveTag = 0;
			TurnTag = 0;
			ForcedNextRLUDSChoice = 0;
			ForbidIdleAlt = false;
			IsLockedByChoreography = false;
			animationSpeedMultiplier = 1f;
			animationSpeedMultiplierUntilDefenseReady = 1f;
			idleAnimationTeleportTimer = 0f;
			waitForAnimationStates.Clear();
			waitForAnimationCompletions.Clear();
			updateIdleAnimationRandomization_WaitForIdle = true;
			updateIdleAnimationRandomization_IsFirstFrame = false;
			doStartFaceEnemy = false;
			isFacingEnemy = false;
			doFaceEnemy_EnemyPosition = WorldPosition.Invalid;
			doFaceEnemy_UseDummyAngle = false;
			doFaceEnemy_MoveBehaviour = FormationMoveBehaviour.MoveToDummyFormation;
			doFaceEnemy_Behaviour = FaceEnemyBehaviourFlag.Unset;
			doFaceEnemy_Epsilon = 0f;
			doProtectWhenEnemyIsNear_TargetPathLength = 0f;
			doDeathDisappearance = false;
			FormationAnimationInfo = FormationAnimationInfo.Empty;
			breakFormationASAP = false;
			UnitSpeedMultiplier = 1f;
			IsMovingAlongTiles = false;
			workingSmoothPoints.Clear();
			moveAlongTilesWaiting = MoveAlongTiles.Empty;
			moveTowardDummyInfo = MoveTowardDummy.Empty;
			startedMovementFreeEvent = false;
			playStopAudioEvent = false;
			projectileSpeed = 0f;
			audioModifierLoadRequest = null;
			if (animationFSMs != null)
			{
				for (int j = 0; j < animationFSMsCount; j++)
				{
					animationFSMs[j].Clear(true);
				}
			}
			if (this != null)
			{
				UnityEngine.Object.Destroy(base.gameObject);
			}
		}

		/// <summary>
		/// Switches the pawn's and the sub pawns' colliders, then shows or hides the sub pawns with
		/// animation.
		/// </summary>
		public void Display(bool show)
		{
			SphereCollider.enabled = show;
			for (int i = 0; i < SubPawnCount; i++)
			{
				if (SubPawns[i]?.SphereCollider != null)
				{
					SubPawns[i].SphereCollider.enabled = show;
				}
			}
			DisplayWithAnimation(show);
		}

		[ContextMenu("Show")]
		public void Show()
		{
			Display(show: true);
		}

		[ContextMenu("Hide")]
		public void Hide()
		{
			Display(show: false);
		}

		public void SetVisualStatus(PresentationVisualStatus visualStatus, bool chain = false)
		{
			for (int i = 0; i < SubPawnCount; i++)
			{
				SubPawns[i].SetVisualStatus(visualStatus, chain);
			}
		}

		public void ForceVisualStatus(PresentationVisualStatus visualStatus)
		{
			for (int i = 0; i < SubPawnCount; i++)
			{
				SubPawns[i].ForceVisualStatus(visualStatus);
			}
		}

		/// <summary>
		/// Dead pawns, pawns in a meta-state change, fighting pawns, and (unless ignored) turning
		/// or moving ones are unavailable. A pending movement callback counts as moving. A pending
		/// fight blocks only when ignorePendingFight is false.
		/// </summary>
		public bool IsAvailable(bool ignoreTurning = false, bool ignoreMoving = false, bool ignorePendingFight = true, bool silent = true)
		{
			if (IsDead)
			{
				return false;
			}
			if (MetaStateFSM != null && MetaStateFSM.IsRunning)
			{
				return false;
			}
			if (!ignoreTurning && RotationFSM.IsRunning)
			{
				if (!silent)
				{
					Diagnostics.Log($"{this} is unavailable because it's turning");
				}
				return false;
			}
			if (!ignoreMoving && (onMovementCompleted != null || IsMoving()))
			{
				return false;
			}
			if (IsFighting)
			{
				return false;
			}
			if (CurrentFightSequence != FightType.None && !ignorePendingFight)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Every condition is checked, so str lists all reasons: non-looping machines, any fight
		/// sequence, facing and charging.
		/// </summary>
		public bool IsExecutingBlockingActionForBattle(StringBuilder str = null)
		{
			bool result = false;
			if (IsAnyAnimationFSMRunning(null, str))
			{
				str?.AppendFormat($" - animation fsm running for {this}.\n");
				result = true;
			}
			if (CurrentFightSequence != FightType.None)
			{
				str?.Append($" - fighting ({CurrentFightSequence}) {this}.\n");
				result = true;
			}
			if (doStartFaceEnemy || isFacingEnemy)
			{
				str?.Append($" - facing ({doStartFaceEnemy}/{isFacingEnemy}) {this}.\n");
				result = true;
			}
			if (isCharging)
			{
				str?.Append($" - charging {this}.\n");
				result = true;
			}
			return result;
		}

		public void ApplyBending(float bendingValue)
		{
			// Turns the chariot pivot about the up axis by bendingValue degrees.
			if (HasBendingCapability && ChariotPivot != null)
			{
				ChariotPivot.localEulerAngles = Vector3.up * bendingValue;
			}
		}

		/// <summary>
		/// False only when the formation is Prepared and formation behaviour applies.
		/// </summary>
		public bool CanUseProtectFrontAnimation()
		{
			if (FormationAnimationInfo.MetaState == AnimationMetaState.Prepared)
			{
				return !ShouldUseFormationBehaviour();
			}
			return true;
		}

		/// <summary>
		/// Melee and Ranged set the animator SpeedMultiplier to the choreography's value; any other
		/// type sets it back to 1.
		/// </summary>
		public void SetCurrentFightSequence(FightType fightType)
		{
			if (CurrentFightSequence != fightType)
			{
				CurrentFightSequence = fightType;
				if (RecordPawnAnimationTimeline)
				{
					RecordAnimationEvent(AnimationEventType.SetCurrentFightSequence, fightType);
				}
				float speedMultiplier = 1f;
				if (CurrentFightSequence == FightType.Melee || CurrentFightSequence == FightType.Ranged)
				{
					speedMultiplier = Presentation.PresentationChoreographyController.AnimatorSpeedMultiplier;
				}
				SetAnimationFloat(AnimationVariableNames.SpeedMultiplier, speedMultiplier, SubPawns, SubPawnCount);
				RefreshAnimationSpeed();
			}
		}

		/// <summary>
		/// Names the empire when there is a unit, says "unit null" when loaded without one, and
		/// shows the pawn id when unloaded.
		/// </summary>
		public override string ToString()
		{
			if (PresentationUnit != null)
			{
				return $"'{base.name}' of empire#{PresentationUnit.EmpireIndex}";
			}
			if (IsLoaded)
			{
				return "'" + base.name + "' of unit null";
			}
			return $"Pawn UNLOADED, pawnId={PawnId}";
		}

		/// <summary>
		/// Each frame it updates the machines, then state waits, completion waits, disappearance
		/// and the audio load. For a live pawn it then runs face-enemy, formation breaking, protect
		/// and defense-speed checks, the queued tile move, idle frame randomizing and the teleport
		/// countdown.
		/// </summary>
		internal virtual void OnUpdate()
		{
			if (!IsLoaded)
			{
				return;
			}
			for (int i = 0; i < animationFSMsCount; i++)
			{
				animationFSMs[i].Update();
			}
			int count = waitForAnimationStates.Count;
			for (int j = 0; j < count; j++)
			{
				WaitForAnimationState waitInfo = waitForAnimationStates[j];
				if (AreOnAnimationState(ref waitInfo))
				{
					// Removed before the callback runs; waits the callback adds are not visited in
					// this pass.
					waitForAnimationStates.RemoveAt(j);
					j--;
					count--;
					if (RecordPawnAnimationTimeline)
					{
						RecordAnimationEvent(AnimationEventType.WaitEnd, $"{AnimationVariableNames.ParametersNameByHash[waitInfo.ID]} ({this})");
					}
					waitInfo.UponCompletion?.Invoke(this);
				}
			}
			UpdateWaitForAnimationCompletion();
			if (doDeathDisappearance)
			{
				bool hasLiveSubPawn = false;
				for (int k = 0; k < SubPawnCount; k++)
				{
					if (SubPawns[k] != null)
					{
						hasLiveSubPawn = true;
						break;
					}
				}
				// Release sets IsDead, so the live-pawn block below is skipped in this same call.
				if (!hasLiveSubPawn)
				{
					doDeathDisappearance = false;
					Release();
				}
			}
			UpdateWaitForAudioModifierAsyncLoad();
			if (!IsDead)
			{
				UpdateDoFaceEnemy();
				UpdateFormationBreaking();
				UpdateDoProtectWhenEnemyIsNear();
				UpdateDoSetAnimationSpeedUntilDefenseReady();
				if (moveAlongTilesWaiting.PresentationUnitMovementData != null)
				{
					StartMoveAlongTilesIfPossible();
				}
				if (!IsFighting && (AnimationCapabilitiesAny & PawnAnimationCapability.Idle) != 0)
				{
					int idleStateNameHash = GetIdleStateNameHash();
					if (updateIdleAnimationRandomization_WaitForIdle)
					{
						// Idle must be playing with no blend on every idle-capable sub pawn; the
						// first such frame only arms the flag.
						if (DoesAllSubPawnHaveStateID(SubPawns, idleStateNameHash, TagMatchType.CurrentStateNoBlend, PawnAnimationCapability.Idle, idIsTag: false))
						{
							if (!updateIdleAnimationRandomization_IsFirstFrame)
							{
								updateIdleAnimationRandomization_IsFirstFrame = true;
							}
							else
							{
								// Randomizing is skipped while any machine other than MetaStateFSM
								// runs, but the handshake still resets.
								if (!IsAnyAnimationFSMRunning(MetaStateFSM))
								{
									RandomizeCurrentAnimationFrame(blend: true, forceSynchronization: false);
								}
								updateIdleAnimationRandomization_WaitForIdle = false;
								updateIdleAnimationRandomization_IsFirstFrame = false;
							}
						}
					}
					else if (!DoesAnySubPawnHaveStateID(SubPawns, idleStateNameHash, TagMatchType.CurrentState, PawnAnimationCapability.Idle, idIsTag: false, -1))
					{
						updateIdleAnimationRandomization_WaitForIdle = true;
					}
				}
				if (idleAnimationTeleportTimer > 0f)
				{
					idleAnimationTeleportTimer -= GetAnimationDeltaTime();
				}
			}
		}

		/// <summary>
		/// When recording, or in battle with a speed that differs from the timescale, each sub
		/// pawn's state change is noted. Changes are logged when recording, and trigger
		/// RefreshAnimationSpeed when the speed applies.
		/// </summary>
		internal virtual void OnLateUpdate()
		{
			if (!(MainSubPawn == null) && !IsDead)
			{
				bool shouldRecord = canRecordAnimStateEvent && RecordPawnAnimationTimeline;
				float timescale = PresentationUnit.PresentationEntityHolder.GetTimescale();
				bool shouldRefreshSpeed = PresentationUnit.IsInBattle && (timescale != 1f || MainSubPawn.PawnAnimator.Speed != timescale);
				if (shouldRecord || shouldRefreshSpeed)
				{
					bool hasStateChanged = false;
					for (int i = 0; i < SubPawnCount; i++)
					{
						PawnAnimator pawnAnimator = SubPawns[i].PawnAnimator;
						int currentStateNameHash = pawnAnimator.GetCurrentStateNameHash();
						if (currentStateNameHash != previousAnimationStates[i])
						{
							if (shouldRecord)
							{
								float currentStateDuration = pawnAnimator.GetCurrentStateDuration();
								float currentStateNormalizeTime = pawnAnimator.GetCurrentStateNormalizeTime();
								string subPawnName = ((SubPawnCount > 1) ? SubPawns[i].name : string.Empty);
								object data = $"{pawnAnimator.GetCurrentStateName()} / {subPawnName} (duration = {currentStateDuration} sec, progress = {currentStateNormalizeTime})";
								RecordAnimationEvent(AnimationEventType.AnimState, data);
							}
							hasStateChanged = true;
							previousAnimationStates[i] = currentStateNameHash;
						}
					}
					if (shouldRefreshSpeed && hasStateChanged)
					{
						RefreshAnimationSpeed();
					}
				}
			}
		}

		/// <summary>
		/// Starts the animation only in play mode on an initialized pawn. The projectile bounds use
		/// the collider's local center and its world-space bounds size times the multiplier.
		/// </summary>
		protected virtual void OnEnable()
		{
			if (MainSubPawn != null && PresentationUnit != null && UnityEngine.Application.isPlaying)
			{
				StartAnimation();
			}
			if (SphereCollider != null)
			{
				ProjectileLocalBounds = new Bounds(SphereCollider.center, SphereCollider.bounds.size * Presentation.PresentationChoreographyController.ProjectileBoundsMultiplier);
			}
		}

		/// <summary>
		/// Sets the meta state back to InitialValue, so the next change goes to Peace, and stops
		/// the movement event and audio.
		/// </summary>
		protected virtual void OnDisable()
		{
			AnimationMetaState = AnimationMetaState.InitialValue;
			if (RecordPawnAnimationTimeline)
			{
				RecordAnimationEvent(AnimationEventType.SetMetaState, AnimationMetaState);
			}
			OnMovementAnimationStartChanged(start: false);
		}

		/// <summary>
		/// Sizes FighterSubPawns to exactly the fighter count. It starts RLUDS with all five flags
		/// and removes each fighter's restriction. Capabilities ORed and ANDed over A|B and B|C
		/// give Any A|B|C and All B.
		/// </summary>
		private void RegisterSubPawns(PresentationSubPawn[] subPawns)
		{
			SubPawns = subPawns;
			SubPawnCount = SubPawns.Length;
			int fighterCount = 0;
			int allSubPawnCount = subPawns.Length;
			for (int i = 0; i < allSubPawnCount; i++)
			{
				if (subPawns[i].IsFighter)
				{
					fighterCount++;
				}
			}
			FighterSubPawns = new PresentationSubPawn[fighterCount];
			int fighterIndex = 0;
			RLUDS = RLUDSFlag.LeftUp | RLUDSFlag.RightUp | RLUDSFlag.LeftDown | RLUDSFlag.RightDown | RLUDSFlag.Bonus;
			AnimationCapabilitiesAll = ~PawnAnimationCapability.None;
			AnimationCapabilitiesAllFighters = ~PawnAnimationCapability.None;
			for (int j = 0; j < allSubPawnCount; j++)
			{
				PresentationSubPawn presentationSubPawn = subPawns[j];
				AnimationCapabilitiesAny |= presentationSubPawn.AnimationCapabilities;
				AnimationCapabilitiesAll &= presentationSubPawn.AnimationCapabilities;
				if (presentationSubPawn.IsFighter)
				{
					AnimationCapabilitiesAnyFighter |= presentationSubPawn.AnimationCapabilities;
					AnimationCapabilitiesAllFighters &= presentationSubPawn.AnimationCapabilities;
				}
				// Sub pawn 0 is the main one, and supplies the rotation transforms and the
				// projectile speed.
				if (j == 0)
				{
					MainSubPawn = presentationSubPawn;
					rotationTransformInfos = presentationSubPawn.RotationTransformInfos;
					if (presentationSubPawn.Projectile != null)
					{
						projectileSpeed = presentationSubPawn.Projectile.Speed;
					}
				}
				if (presentationSubPawn.IsFighter)
				{
					RLUDS &= ~presentationSubPawn.RLUDSRestriction;
					FighterSubPawns[fighterIndex] = presentationSubPawn;
					fighterIndex++;
				}
				// Keeps only the largest sphere collider and destroys every other one: deferred in
				// play mode, immediate in the editor.
				if (presentationSubPawn.SphereCollider != null)
				{
					SphereCollider sphereCollider = null;
					if (SphereCollider == null || presentationSubPawn.SphereCollider.radius > SphereCollider.radius)
					{
						if (SphereCollider != null)
						{
							sphereCollider = SphereCollider;
						}
						SphereCollider = presentationSubPawn.SphereCollider;
					}
					else
					{
						sphereCollider = presentationSubPawn.SphereCollider;
					}
					if (sphereCollider != null)
					{
						if (UnityEngine.Application.isPlaying)
						{
							UnityEngine.Object.Destroy(sphereCollider);
						}
						else
						{
							UnityEngine.Object.DestroyImmediate(sphereCollider);
						}
					}
				}
				presentationSubPawn.gameObject.layer = base.gameObject.layer;
			}
			// Without rotation transforms, the pawn's own transform is the only one.
			if (rotationTransformInfos == null || rotationTransformInfos.Length == 0)
			{
				rotationTransformInfos = new RotationTransformInfo[1]
				{
					new RotationTransformInfo(Transform, false, Vector2.zero)
				};
			}
			FighterSubPawnsCount = FighterSubPawns.Length;
			previousAnimationStates = new int[SubPawnCount];
		}

		private void DisplayWithAnimation(bool show)
		{
			for (int i = 0; i < SubPawnCount; i++)
			{
				SubPawns[i].DisplayWithAnimation(show);
			}
		}

		/// <summary>
		/// Passes the alive flag to every sub pawn.
		/// </summary>
		private void SetAliveFreeEvent(bool isAlive)
		{
			for (int i = 0; i < SubPawnCount; i++)
			{
				SubPawns[i].SetAliveFreeEvent(isAlive);
			}
		}
	}
}

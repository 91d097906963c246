/*
 * Gathers the value types shared across presentation code: status enums that order the phases of
 * battles, air strikes, artillery strikes, camera sequences and tutorials; [Flags] enums for
 * action scope, directions, facing, attack trajectories and hiding; and plain structs for
 * animation output, projectile launches, movement, dogfights, territories and world patches. Two
 * enums end in a Count member equal to the number of members before it, several use -1 for an
 * invalid or absent state, and some flag enums name combinations of their bits.
 */
using Cyrotor.UI;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Hexagon;
using Cyrotor.Mercury.Data.AI;
using Cyrotor.Graphics.AssetManagement;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Animation;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Simulation;

namespace Cyrotor.Mercury.Presentation
{
	[System.Flags]
	public enum ActionScope
	{
		None = 0,
		Attacker = 1,
		Defender = 2,
		/// <summary>
		/// Both is Attacker | Defender (1 | 2 = 3), so Both.HasFlag(Attacker) and
		/// Both.HasFlag(Defender) are both true.
		/// </summary>
		Both = 3
	}

	public enum ActionStatus
	{
		None,
		Created,
		Running,
		Ended
	}

	public enum AnimationEventType
	{
		SetAnimParam,
		SetMetaState,
		SetSubState,
		SetAnimationSpeed,
		SetDirection,
		RandomizeFrame,
		SetMovementState,
		ComputedPath,
		SetDummy,
		WaitStart,
		WaitEnd,
		BrokenFormation,
		SetChoreographyRole,
		AnimState,
		StartFSM,
		EndFSM,
		SetIsCharging,
		TeleportAnimation,
		SetCurrentFightSequence,
		FireProjectile
	}

	public struct AnimationOutput
	{
		public int PawnDefinition;

		public int PawnVariantId;

		public UnityEngine.Matrix4x4 Transform;

		/// <summary>
		/// MotionCount is a byte, so it ranges from 0 to 255, and it is held apart from the Motions
		/// array's own Length.
		/// </summary>
		public byte MotionCount;

		public OutputMotion[] Motions;
	}

	public struct ArtilleryStrikeProjectileData
	{
		public Cyrotor.Mercury.Data.World.ProjectileAsset Projectile;

		public UnityEngine.Vector3 StartPosition;

		public UnityEngine.Vector3 Direction;

		public UnityEngine.Vector3 Up;

		public UnityEngine.Vector3 TargetPosition;

		public float FlightDuration;

		public int ImpactMaterialHash;

		public PresentationProjectileManager.ProjectileTrajectory TrajectoryType;
	}

	public enum AssetBundleFlags
	{
		/// <summary>
		/// Not a [Flags] enum and 0 has no name; 512 is the single bit 1 &lt;&lt; 9.
		/// </summary>
		Unit = 512
	}

	public enum AttackFormationDilatationType
	{
		Horizontal,
		HorizontalVertical,
		Triangular,
		NoDilatation
	}

	public enum CameraSequenceState
	{
		Undefined,
		Start,
		Running,
		Skip,
		End,
		/// <summary>
		/// None is -1 while Undefined is 0, so default(CameraSequenceState) is Undefined, not None.
		/// </summary>
		None = -1
	}

	public struct ChainRLUDSTimeline
	{
		public float CurrentTime;

		/// <summary>
		/// Events and AvailablePawns are List references, so copying this struct leaves both copies
		/// sharing the same lists, while CurrentTime and the other value fields are copied apart.
		/// </summary>
		public System.Collections.Generic.List<ChainRLUDSEvent> Events;

		public UnitAction UnitAction;

		public int GroupAction;

		public System.Collections.Generic.List<PresentationPawn> AvailablePawns;
	}

	[System.Flags]
	public enum ChoreographyAttackTrajectory
	{
		/// <summary>
		/// No member is 0, so a default or cleared value has no name and ToString gives "0".
		/// </summary>
		Straight = 1,
		FrontThrough = 2,
		Side = 4,
		Back = 8
	}

	[System.Flags]
	public enum ChoreographyRoleType
	{
		None = 0,
		Attacker = 1,
		Defender = 2
	}

	public enum DiplomaticDialogState
	{
		Stopped,
		Idle,
		InitiatorTalk,
		OtherRespond
	}

	[System.Flags]
	public enum DirectionFlag
	{
		None = 0,
		Left = 1,
		Right = 2,
		Up = 4,
		Down = 8,
		/// <summary>
		/// Horizontal is Left | Right (1 | 2) and Vertical is Up | Down (4 | 8); All is -1, which
		/// sets every bit of the int, so All.HasFlag of any member is true and All differs from
		/// Horizontal | Vertical, which is 15.
		/// </summary>
		Horizontal = 3,
		Vertical = 12,
		All = -1
	}

	/// <summary>
	/// A mutable struct: progress written to a copy, such as one read from a List indexer, does not
	/// reach the stored sequence.
	/// </summary>
	public struct DogfightSequence
	{
		public enum SequenceProgressType
		{
			PathProgress,
			DelayProgress
		}

		public bool IsStarted;

		public bool IsFinished;

		public bool IsDefenderDamaged;

		public bool IsTargetDamaged;

		public float PathCompletion;

		public float DelayCompletion;

		public PawnPair PawnPair;

		public PawnPair MirrorPawnPair;

		public SequenceProgressType SequenceType;
	}

	public struct DomainChapter
	{
		public int StartIndex;

		public int Length;
	}

	[System.Flags]
	public enum FaceEnemyBehaviourFlag
	{
		/// <summary>
		/// Unset is 0, and HasFlag with a zero flag returns true for any value, so test for Unset
		/// with == instead.
		/// </summary>
		Unset = 0,
		Rotate = 1,
		DontUpdateMetaState = 2,
		IsGettingMeleeAttacked = 4,
		Protect = 8,
		UseRealWorldAngle = 0x10
	}

	public enum FightType
	{
		None,
		Melee,
		Ranged,
		Pending
	}

	public enum FormationMoveBehaviour
	{
		MoveToDummyFormation,
		MoveToDummy,
		NewOrientation,
		NewDirection,
		Teleport
	}

	public enum MouseButton
	{
		Left,
		Right,
		Middle
	}

	public enum PathModificationType
	{
		None,
		Append,
		Overwrite
	}

	public delegate void PawnActionComplete(PresentationPawn pawn);

	public enum PawnAnimationVariationType
	{
		Idle,
		Movement,
		RLUDS,
		Charge,
		Death,
		IdleAlt
	}

	public enum PawnRotationType
	{
		None,
		LookAt,
		LookAtPawn
	}

	public enum PresentationAirStrikeStatus
	{
		/// <summary>
		/// Numbers rise in declaration order from Started 0 to Destroyed 13, and Invalid at -1
		/// sorts below all of them in any &lt; or &gt; comparison.
		/// </summary>
		Started = 0,
		WaitingFocus = 1,
		Preparation = 2,
		WaitForNuclearStrike = 3,
		NuclearStrike = 4,
		AirStrikePath = 5,
		MissileStrikePath = 6,
		Dogfight = 7,
		Bombing = 8,
		Return = 9,
		Result = 10,
		ResultAcknowledge = 11,
		Finished = 12,
		Destroyed = 13,
		[ExcludeFromUIMapperGeneration]
		Invalid = -1
	}

	public enum PresentationArtilleryStrikeStatus
	{
		/// <summary>
		/// Same pattern as the air strike status: 0 to 6 in order, Invalid at -1 below them.
		/// </summary>
		Started = 0,
		Preparation = 1,
		Bombing = 2,
		Result = 3,
		ResultAcknowledge = 4,
		Finished = 5,
		Destroyed = 6,
		[ExcludeFromUIMapperGeneration]
		Invalid = -1
	}

	public struct PresentationBattleGroup
	{
		public Cyrotor.Mercury.Interop.BattleGroupRoleType Role;

		public BattleGroupModifiers Modifiers;
	}

	[CanGenerateUIMapper]
	public enum PresentationBattleStatus
	{
		Started = 0,
		Sieging = 1,
		WaitingConfirmation = 2,
		DeployingParticipants = 3,
		Deployment = 4,
		DeploymentAcknowledge = 5,
		ContenderRound = 6,
		ResultAcknowledge = 7,
		Finished = 8,
		Destroyed = 9,
		WaitForTurnBegin = 10,
		Cinematic100 = 11,
		Cinematic75 = 12,
		/// <summary>
		/// Numbering skips 13, 16 and 20, so an int in one of those gaps casts to an unnamed value
		/// for which Enum.IsDefined is false.
		/// </summary>
		Unstacking = 14,
		InitialPosition = 15,
		Commit = 17,
		Results = 18,
		Executing = 19,
		Looting = 21,
		[ExcludeFromUIMapperGeneration]
		Invalid = -1,

		// Other names of phases above, for the comparisons that read the phases as bounds: the
		// battle report is loaded once the battle has started, the player contenders play the
		// contender round, and the turn ends and the result is displayed at its acknowledgement; the
		// battle screen's phase names the confirmation aiming, the contender round the round, and the
		// wait for the next turn's beginning the combat that can be resumed.
		[ExcludeFromUIMapperGeneration]
		WaitForBattleReportLoaded = Started,
		[ExcludeFromUIMapperGeneration]
		Aiming = WaitingConfirmation,
		[ExcludeFromUIMapperGeneration]
		Round = ContenderRound,
		[ExcludeFromUIMapperGeneration]
		CanBeResumed = WaitForTurnBegin,
		[ExcludeFromUIMapperGeneration]
		PlayerContenderStart = ContenderRound,
		/// <summary>
		/// WaitForTurnEnd, DisplayResult and DisplayReportResult all equal ResultAcknowledge (7),
		/// as Round and PlayerContenderStart equal ContenderRound (6); with several names on one
		/// value, Enum.ToString and Enum.GetName may return any of them, so code that turns the
		/// value back into a name cannot count on the phase name.
		/// </summary>
		[ExcludeFromUIMapperGeneration]
		WaitForTurnEnd = ResultAcknowledge,
		[ExcludeFromUIMapperGeneration]
		DisplayResult = ResultAcknowledge,
		[ExcludeFromUIMapperGeneration]
		DisplayReportResult = ResultAcknowledge
	}

	public enum PresentationChangeAction
	{
		Shutdown,
		ShuttingDown,
		Started,
		Starting
	}

	public enum PresentationGameShortcut
	{
		ShortcutCultureScreen,
		ShortcutEmpireScreen,
		ShortcutTechnologyPanel,
		ShortcutTechnologyScreen,
		ShortcutSocietyPanel,
		ShortcutCivicScreen,
		ShortcutReligionPanel,
		ShortcutChangeReligionPanel,
		ShortcutTenetPanel,
		ShortcutAllArmyScreen,
		ShortcutAllSettlementScreen,
		ShortcutWonderScreen,
		ShortcutEncyclopediaScreen,
		ShortcutToggleFims,
		ShortcutToggleHex,
		ShortcutToggleIconicHexagones,
		ShortcutNextArmy,
		ShortcutPreviousArmy,
		ShortcutNextSettlement,
		ShortcutPreviousSettlement,
		ShortcutMoveArmy,
		ShortcutArmyAttack,
		ShortcutArmyRansack,
		ShortcutArmyCutForest,
		ShortcutArmyClaimTerritory,
		ShortcutToggleArmySleep,
		ShortcutToggleArmySkipOneTurn,
		ShortcutToggleArmyAutoExplore,
		ShortcutToggleArmySleepUntilHealed,
		ShortcutToggleSettlementOnlyBuildableDisplay,
		ShortcutToggleSettlementBuyout,
		ShortcutToggleSettlementListDisplay,
		ShortcutBattleEndRound,
		/// <summary>
		/// Count takes the next value after the last shortcut, 33, so it can size an array indexed
		/// by shortcut; a shortcut added after Count would fall outside it.
		/// </summary>
		Count
	}

	[System.Flags]
	public enum PresentationHideFlags : uint
	{
		None = 0u,
		/// <summary>
		/// Bit value 1 has no name; the first flag, Preview, is 2.
		/// </summary>
		Preview = 2u,
		Battle = 4u,
		Sequence = 8u
	}

	public struct PresentationUnitMovementData
	{
		public UnityEngine.Vector3 PointEnd;

		public int AngleStart;

		public int AngleEnd;

		public UnityEngine.Vector3 DirectionNormalized;

		public float Length;
	}

	public enum PresentationVisualStatus
	{
		Standard,
		Hidden,
		Preview,
		Deployment,
		OpponentPreview,
		OpponentDeployment,
		ReinforcementStandby,
		HightlightFlash,
		Dead,
		InvisibleButEnabled,
		/// <summary>
		/// Count is 10, one past InvisibleButEnabled at 9.
		/// </summary>
		Count
	}

	public enum ProtectAnimationType
	{
		None,
		Up,
		Front
	}

	public enum RotationAnimationPolicy
	{
		Unset,
		NoAnimation,
		DontWait,
		WaitForOneCycle,
		AlwaysWaitForIdle
	}

	public enum TagMatchType
	{
		CurrentState,
		CurrentStateNoBlend,
		CurrentAndNextState,
		NextState,
		CurrentStateOnly,
		NextStateOnly,
		CurrentOrNextState
	}

	public struct TerritoryHighlightingInfo
	{
		public int TerritoryIndex;

		public bool IsVisible;
	}

	public enum TerritoryHighlightingVisibility
	{
		Hidden,
		Visible
	}

	public struct TerritoryPlacementInfo
	{
		public string Name;

		public OffsetCoords[] Tiles;

		public int TilesCount;
	}

	public enum TrajectorySide
	{
		Left,
		Right,
		Center
	}

	public enum TrajectoryType
	{
		None,
		Linear,
		SmoothPoints,
		SmoothWorldPositions
	}

	public enum TutorialEmpireType
	{
		MinorEmpire,
		LesserEmpire,
		PeacefulLesserEmpire,
		ViolentLesserEmpire
	}

	[System.Serializable]
	public struct TutorialLockData
	{
		public int[] ElementToUnlockIndexes;

		public int Locks;

		public int UnlockTurn;
	}

	public enum TutorialState
	{
		/// <summary>
		/// Locked is 0, so a default TutorialState is Locked; Invalid is last, at 6.
		/// </summary>
		Locked,
		Asleep,
		Listening,
		Active,
		Complete,
		Dismissed,
		Invalid
	}

	public delegate void UnitActionComplete(PresentationUnit unit);

	public enum VariableType
	{
		Unset,
		Int,
		Float,
		Bool,
		Trigger
	}

	public struct WorldPatch
	{
		public int LeftColumn;

		public int NumberOfColumns;

		public int WorldTranslationCount;

		public float Width;

		public UnityEngine.GameObject GameObject;

		public UnityEngine.Vector3 PatchPosition;

		public UnityEngine.Vector2 PatchTheoreticalPosition;
	}
}

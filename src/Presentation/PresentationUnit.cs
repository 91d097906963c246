/*
 * Shows one game unit on screen as a group of pawns placed on the dummy slots of a pooled 3D
 * formation. It builds that formation from the unit's presentation definition and creates as many
 * pawns as the health ratio calls for. It moves the group along tile paths, turns it to face
 * enemies, and refills front slots when pawns die. Long actions store a pending completion
 * callback in a field, and OnUpdate polls each of these every frame until its condition holds.
 * Expected order: set UnitDefinition, call UpdatePawns, run OnUpdate and OnLateUpdate each frame,
 * and call Release last, after which Pawns is null.
 */
namespace Cyrotor.Mercury.Presentation
{
  public class PresentationUnit : IWorldPosition
  {
    /// <summary>
    /// Maps a meta state to its idle animation tag. Only Clash, Safe and Prepared have a tag; any
    /// other value returns 0.
    /// </summary>
    public static int GetIdleTag(Cyrotor.Mercury.Data.AnimationMetaState animationMetaState)
    {
      switch (animationMetaState)
      {
        case Cyrotor.Mercury.Data.AnimationMetaState.Clash:
          return Cyrotor.Mercury.AnimationVariableNames.TagClash;
        case Cyrotor.Mercury.Data.AnimationMetaState.Safe:
          return Cyrotor.Mercury.AnimationVariableNames.TagSafe;
        case Cyrotor.Mercury.Data.AnimationMetaState.Prepared:
          return Cyrotor.Mercury.AnimationVariableNames.TagPrepared;
        default:
          return 0;
      }
    }

    /// <summary>
    /// Same mapping as GetIdleTag, but returns the move variant of each tag. Any other state
    /// returns 0.
    /// </summary>
    public static int GetMoveTag(Cyrotor.Mercury.Data.AnimationMetaState animationMetaState)
    {
      switch (animationMetaState)
      {
        case Cyrotor.Mercury.Data.AnimationMetaState.Clash:
          return Cyrotor.Mercury.AnimationVariableNames.TagClashMove;
        case Cyrotor.Mercury.Data.AnimationMetaState.Safe:
          return Cyrotor.Mercury.AnimationVariableNames.TagSafeMove;
        case Cyrotor.Mercury.Data.AnimationMetaState.Prepared:
          return Cyrotor.Mercury.AnimationVariableNames.TagPreparedMove;
        default:
          return 0;
      }
    }

    /// <summary>
    /// Same mapping as GetIdleTag, but returns the turn variant of each tag. Any other state
    /// returns 0.
    /// </summary>
    public static int GetTurnTag(Cyrotor.Mercury.Data.AnimationMetaState animationMetaState)
    {
      switch (animationMetaState)
      {
        case Cyrotor.Mercury.Data.AnimationMetaState.Clash:
          return Cyrotor.Mercury.AnimationVariableNames.TagClashTurn;
        case Cyrotor.Mercury.Data.AnimationMetaState.Safe:
          return Cyrotor.Mercury.AnimationVariableNames.TagSafeTurn;
        case Cyrotor.Mercury.Data.AnimationMetaState.Prepared:
          return Cyrotor.Mercury.AnimationVariableNames.TagPreparedTurn;
        default:
          return 0;
      }
    }

    /// <summary>
    /// Live pawns of the unit. RegisterPawn adds to it and UnregisterPawn removes from it.
    /// BindPawnsToNearestDummies sorts it in place, and several loops walk it backwards because
    /// pawns can leave it while they run. Release sets it to null.
    /// </summary>
    public System.Collections.Generic.List<Cyrotor.Mercury.Presentation.PresentationPawn> Pawns = new System.Collections.Generic.List<Cyrotor.Mercury.Presentation.PresentationPawn>();
    /// <summary>
    /// The holder is dereferenced at once, so it must not be null. IsInBattle is fixed here from
    /// the holder's runtime type and is not recomputed later.
    /// </summary>
    public PresentationUnit(Cyrotor.Mercury.Presentation.PresentationUnitHolder holder, int empireIndex)
    {
      PresentationEntityHolder = holder;
      EmpireIndex = empireIndex;
      // Seeds the default generator from the holder's entity GUID, so two units built for the same
      // entity draw the same dummy offsets and pawn variations.
      initialRandom = new System.Random((int)PresentationEntityHolder.SimulationEntityGuid);
      AnimationVariation = new PawnAnimationVariationManager(this);
      IsInBattle = PresentationEntityHolder is PresentationBattleUnit;
      // Stores the finish handler once, so UpdateMoveLoop can hand the same delegate instance to
      // the completion waiter at the end of every movement.
      onPawnsMovementCompletedCallbackCached = DoMoveAlongTiles_Finish;
    }

    /// <summary>
    /// Stored delegate for ComparePawnsByGridPosition, passed to the sorter in
    /// BindPawnsToNearestDummies.
    /// </summary>
    public static readonly Cyrotor.AllocFreeSorter.Compare<Cyrotor.Mercury.Presentation.PresentationPawn> ComparePawnsByGridPositionDelegate = ComparePawnsByGridPosition;
    /// <summary>
    /// Animator hashes of the two damage free events. UpdateDamagedFreeEvents starts and stops them
    /// as health crosses the 0.5 and 0.25 bands.
    /// </summary>
    internal static readonly int DamagedFreeEventNameHash = UnityEngine.Animator.StringToHash("Status_Damaged_00");
    internal static readonly int HeavilyDamagedFreeEventNameHash = UnityEngine.Animator.StringToHash("Status_Damaged_01");

    /// <summary>
    /// Bit masks tested against a path step's Transition value. A step with either of the first two
    /// bits set swaps the pawn set partway through its segment, and the first bit chooses sea
    /// pawns. The discontinuity bit cuts the path in FillUnityWorldPosition.
    /// </summary>
    private const int EmbarkTransitionFlag = 1;
    private const int DisembarkTransitionFlag = 4;
    private const int DiscontinuityTransitionFlag = 16777216;

    public event System.Action<Cyrotor.Mercury.Presentation.PresentationVisualStatus> VisibilityChanged;
    /// <summary>
    /// Animation info per slot of the orientation-0 dummy grid, indexed [row][column]. It is null
    /// when the definition has no FormationBehaviour, and GetFormationAnimationInfoFor then returns
    /// FormationAnimationInfo.Empty.
    /// </summary>
    private Cyrotor.Mercury.Data.FormationAnimationInfo[][] formationAnimationInfoGrid;
    /// <summary>
    /// Smallest GetPriority value over all dummies. Slots whose priority equals it count as front
    /// slots in IsFormationBalanced, DoBalanceFormationRecursive and OnPawnReadyToBeReplaced. It
    /// stays int.MaxValue when there is no formation behaviour.
    /// </summary>
    public int HighestDummyPriority = 2147483647;
    /// <summary>
    /// Arguments of the pending DoSetPawnAnimationMetaState call, read later by its private
    /// overload once no meta-state FSM is running.
    /// </summary>
    private bool doSetPawnAnimationMetaState_IsSafe;
    private bool doSetPawnAnimationMetaState_Delay;
    private Cyrotor.Mercury.Presentation.UnitActionComplete doSetPawnAnimationMetaState_UponCompletion;
    /// <summary>
    /// Pending callback that UpdateWaitForNoMetaStateChange invokes once no pawn's MetaStateFSM is
    /// running. Null means nothing is waiting.
    /// </summary>
    private Cyrotor.Mercury.Presentation.UnitActionComplete updateWaitForNoMetaStateChange_UponCompletion;
    /// <summary>
    /// Pending callback that UpdateWaitForNoFightingFSMRunning invokes once no pawn's FightingFSM
    /// is running.
    /// </summary>
    private Cyrotor.Mercury.Presentation.UnitActionComplete updateWaitForNoFightingFSMRunning_UponCompletion;
    /// <summary>
    /// Arguments of the pending DoOnNeighbourChanged request. They are kept across frames because
    /// the reaction is deferred until all pawns are available.
    /// </summary>
    private Cyrotor.Mercury.Presentation.PresentationUnit doOnNeighbourChanged_Initiator;
    private bool doOnNeighbourChanged_Delay;
    private Cyrotor.Mercury.Presentation.FormationMoveBehaviour doOnNeighbourChanged_MoveBehaviour;
    private Cyrotor.Mercury.Presentation.UnitActionComplete doOnNeighbourChanged_UponCompletion;
    /// <summary>
    /// True from DoOnNeighbourChanged until the reaction starts or is cancelled.
    /// IsExecutingBlockingActionBattle also reports it as a blocking action.
    /// </summary>
    private bool doUpdateDoOnNeighbourChangedWait;
    /// <summary>
    /// Latest face-enemy request. It is non-null while the request waits for the pawns to become
    /// available, and each new DoFaceEnemy call replaces it.
    /// </summary>
    private Cyrotor.Mercury.Presentation.UnitActionFaceEnemyParameters doFaceEnemyParameters;
    /// <summary>
    /// Callbacks from every DoFaceEnemy call since the last completion. They are all invoked
    /// together when the current request ends, so an earlier caller is still notified even though
    /// its parameters were replaced.
    /// </summary>
    private System.Collections.Generic.List<Cyrotor.Mercury.Presentation.UnitActionComplete> doFaceEnemyUponCompletions = new System.Collections.Generic.List<Cyrotor.Mercury.Presentation.UnitActionComplete>();
    /// <summary>
    /// True once the pawns were told to face the enemy and until none of them reports
    /// IsFacingEnemy. It also blocks any new face request from starting.
    /// </summary>
    private bool doWaitForPawnFaceEnemyCompletion;
    /// <summary>
    /// Number of pawn completions that OnFormationOrientationChanged still waits for. That is one
    /// per pawn, or two per pawn when the animation state is also updated.
    /// </summary>
    private int formationOrientationChanged_PawnCountCompletion;
    private Cyrotor.Mercury.Presentation.UnitActionComplete formationOrientationChanged_UponCompletion;
    public Cyrotor.Mercury.Data.Formation3D Formation;
    /// <summary>
    /// Pawns by [row][column] for the current orientation. A null entry is an empty slot, and
    /// DoFillDummyInFormation fills such slots.
    /// </summary>
    public Cyrotor.Mercury.Presentation.PresentationPawn[][] PawnsGrid;
    /// <summary>
    /// Absolute yaw in degrees that the formation faces.
    /// </summary>
    public int FormationAngle;
    public bool IsFormationBroken;
    /// <summary>
    /// Index into Formation.DummiesGridPerOrientation. Zero means the grid is laid out along
    /// FormationAngle. FlipPawnsGrid picks 1 to 5 in NewOrientation mode instead of rotating the
    /// holder.
    /// </summary>
    public int FormationOrientationIndex = 0;
    private const int FormationInitialAngle = 180;
    /// <summary>
    /// Row count of the formation. columnsCountPerRow holds the highest column index of each row,
    /// not a count, so a row has columnsCountPerRow[row] + 1 slots.
    /// </summary>
    private int rowsCount = 0;
    private int[] columnsCountPerRow;
    /// <summary>
    /// Per slot, the restriction bucket and the index of the chosen pawn definition. ChosenIndex is
    /// -1 until a definition is drawn.
    /// </summary>
    private Cyrotor.Mercury.Presentation.PresentationUnit.VariationBySlot[][] variationGrid;
    /// <summary>
    /// Number of pawn move completions that FlipPawnsGrid still waits for. Once it reaches zero,
    /// the stored completion fires.
    /// </summary>
    private int flipPawnsGrid_CompletionCount;
    private Cyrotor.Mercury.Presentation.UnitActionComplete flipPawnsGrid_UponCompletion;
    /// <summary>
    /// Dead pawns whose slot must be refilled, in order of death. UpdatePawnsToReplace handles them
    /// from the front only.
    /// </summary>
    private System.Collections.Generic.List<Cyrotor.Mercury.Presentation.PresentationUnit.PawnToReplaceData> pawnsToReplace = new System.Collections.Generic.List<Cyrotor.Mercury.Presentation.PresentationUnit.PawnToReplaceData>();

    /// <summary>
    /// Pending completion for rotation, used as a multicast slot: null means nothing waits, and
    /// callbacks added before it fires are all invoked together.
    /// </summary>
    private event Cyrotor.Mercury.Presentation.UnitActionComplete WaitForPawnsAvailabilityRotation_UponCompletion;

    /// <summary>
    /// Pending completion for the start of movement. It fires under the same rules as the rotation
    /// slot, except that moving pawns do not block it.
    /// </summary>
    private event Cyrotor.Mercury.Presentation.UnitActionComplete WaitForPawnsAvailabilityMovement_UponCompletion;

    public Cyrotor.Mercury.Data.World.UnitMovementType MovementType;
    public bool IsCharging;
    /// <summary>
    /// Health ratio at the last damage-band change. The -1 start value maps to no event, so the
    /// first update with a damaged ratio starts the matching event.
    /// </summary>
    private float previousHealthRatio = -1f;
    /// <summary>
    /// Set when the path is replaced or the unit is teleported. ApplyPathChange consumes it and
    /// restarts the move loop on the new path.
    /// </summary>
    public bool PathHasChanged = false;
    /// <summary>
    /// Copy of the requested path from its starting index on. Step 0 is the tile the unit starts
    /// on.
    /// </summary>
    internal Cyrotor.Mercury.Simulation.AStarResults CurrentMovementPath;
    internal Cyrotor.Mercury.Presentation.PresentationUnit.MoveAlongPathState MoveAlongTilesState;
    /// <summary>
    /// Sum of the horizontal segment lengths built by ComputeMovementDatas. It sets the speed
    /// multipliers and the attacker's travel time in SetAnimationSpeedForChargeReception.
    /// </summary>
    internal float WorkingPathLength;
    private readonly Cyrotor.Mercury.Presentation.UnitActionComplete onPawnsMovementCompletedCallbackCached;
    /// <summary>
    /// One entry per segment between consecutive path points. Entry i covers steps i to i+1, which
    /// is why UpdateMoveLoop reads index pathIndex - 1.
    /// </summary>
    private Cyrotor.Mercury.Presentation.PresentationUnitMovementData[] movementDatas;
    private float shortestPawnPathLength;
    private bool startNewSegment;
    private bool updatePawnsInMovement;
    /// <summary>
    /// Fraction of the current segment already covered. PerformMovementStep can return it above 1,
    /// and a value of 1 or more means the segment is done.
    /// </summary>
    private float distancePercent;
    private float movementSpeed;
    private UnityEngine.Vector3 movementDirection;
    private Cyrotor.Mercury.Presentation.PresentationUnitMovementData presentationUnitMovementData;
    private float angleStart;
    /// <summary>
    /// Index of the path step the current segment ends on. The move loop increments it before each
    /// segment, so it is 1 on the first one.
    /// </summary>
    private int pathIndex;
    [System.NonSerialized]
    private Cyrotor.Mercury.WorldPosition nextWorldPositionOnPath = Cyrotor.Mercury.WorldPosition.Invalid;
    [System.NonSerialized]
    private Cyrotor.Mercury.WorldPosition worldPositionOnPath = Cyrotor.Mercury.WorldPosition.Invalid;
    /// <summary>
    /// Ratio of WorkingPathLength to the shortest pawn path, at least 1. It speeds the holder up so
    /// it does not fall behind pawns whose own path is shorter.
    /// </summary>
    private float speedMultiplier;
    private Cyrotor.Mercury.Presentation.UnitActionComplete doMoveAlongTiles_UponCompletion;
    /// <summary>
    /// Final facing angles applied to the last segment and to the pawns. int.MaxValue means no
    /// override.
    /// </summary>
    private int doMoveAlongTiles_FinalFormationAngle;
    private int doMoveAlongTiles_FinalPawnsAngle;
    private Cyrotor.Mercury.Presentation.UnitActionComplete waitForPawnsMovement_UponCompletion;
    private Cyrotor.Mercury.Presentation.UnitActionComplete waitForPawnsMovementCompletion_UponCompletion;
    public Cyrotor.Mercury.Presentation.PresentationUnitHolder PresentationEntityHolder;
    public int EmpireIndex;
    public Cyrotor.StaticString VisualAffinityName;
    public Cyrotor.Mercury.Data.Simulation.UnitDefinition UnitDefinition;
    public Cyrotor.Mercury.Data.Simulation.NavalTransportDefinition NavalTransportDefinition;
    public Cyrotor.Mercury.Data.World.PresentationUnitDefinition PresentationUnitDefinition;
    public bool IsNaval;
    public bool IsAerial;
    public bool IsLoaded;
    public bool IsInBattle;
    public Cyrotor.Mercury.WorldPosition PositionToFace;
    public IWorldPosition EnemyToFace;
    public bool IsMoveAndAttack;
    public bool IsSafe;
    public Cyrotor.Mercury.Presentation.PawnAnimationVariationManager AnimationVariation;
    /// <summary>
    /// Generator seeded in the constructor. The Random property returns it whenever no other
    /// generator is set.
    /// </summary>
    private readonly System.Random initialRandom;
    private Cyrotor.Mercury.Presentation.PresentationVisualStatus visualStatus;
    private System.Random overriddenRandom;
    /// <summary>
    /// Pawn definitions sorted into buckets by (int)SlotRestriction, which has two buckets.
    /// InstantiatePawn indexes them with a slot's restriction and ChosenIndex.
    /// </summary>
    private System.Collections.Generic.List<Cyrotor.Mercury.Data.World.PresentationPawnDefinition>[] pawnDefinitionsPerFormationRestriction;
    private System.Collections.Generic.List<Cyrotor.Mercury.Data.World.PresentationSecondaryPawnDefinition>[] mountDefinitionsPerFormationRestriction;
    /// <summary>
    /// Set when the pawn count no longer matches the health ratio. The adjustment is deferred until
    /// no pawn is moving.
    /// </summary>
    private bool doUpdatePawnsCountWhenNotMoving;
    /// <summary>
    /// True for every status except Hidden and Dead.
    /// </summary>
    public bool IsVisible
    {
      get
      {
        return visualStatus != Cyrotor.Mercury.Presentation.PresentationVisualStatus.Hidden && visualStatus != Cyrotor.Mercury.Presentation.PresentationVisualStatus.Dead;
      }
    }

    /// <summary>
    /// Returns Zero once Release has cleared the holder.
    /// </summary>
    public Cyrotor.Mercury.Simulation.SimulationEntityGUID GUID
    {
      get
      {
        if (PresentationEntityHolder != null)
        {
          return (Cyrotor.Mercury.Simulation.SimulationEntityGUID)PresentationEntityHolder.SimulationEntityGuid;
        }

        return Cyrotor.Mercury.Simulation.SimulationEntityGUID.Zero;
      }
    }

    public Cyrotor.Mercury.WorldPosition WorldPosition
    {
      get
      {
        if (PresentationEntityHolder != null)
        {
          return PresentationEntityHolder.WorldPosition;
        }

        return Cyrotor.Mercury.WorldPosition.Invalid;
      }
    }

    /// <summary>
    /// Returns the assigned generator, or the seeded one when none is assigned. Assigning null, as
    /// Release does, goes back to the seeded generator.
    /// </summary>
    public System.Random Random
    {
      get
      {
        return overriddenRandom ?? initialRandom;
      }

      set
      {
        overriddenRandom = value;
      }
    }

    public override string ToString()
    {
      return "PresentationUnit of " + (PresentationEntityHolder != null ? PresentationEntityHolder.ToString() : "null");
    }

    public Cyrotor.Mercury.WorldPosition NextWorldPositionOnPath
    {
      get
      {
        return nextWorldPositionOnPath;
      }
    }

    public Cyrotor.Mercury.WorldPosition WorldPositionOnPath
    {
      get
      {
        return worldPositionOnPath;
      }
    }

    /// <summary>
    /// Progress on the current segment measured against one eastward hex step rather than the
    /// segment length. With distancePercent 0.5 and a segment two hex steps long, the remaining
    /// part is 0.5 × 2 = 1 step, so the result is clamped to 0.
    /// </summary>
    public float PathStepPercent
    {
      get
      {
        float remainingPercent = (1f - distancePercent) * movementDirection.magnitude / Cyrotor.Mercury.Terrain.TerrainHexagonMath.AxialHexToPlanePosition(Cyrotor.Hexagon.AxialCoords.East).x;
        return UnityEngine.Mathf.Clamp01(1f - remainingPercent);
      }
    }

    /// <summary>
    /// Tears the unit down. Pawns are released before the formation goes back to the pool, or is
    /// destroyed when no pool controller exists, and then the holder is unlinked. OnUpdate and most
    /// other methods read Pawns directly, so none of them can run on a released unit.
    /// </summary>
    public void Release()
    {
      IsLoaded = false;
      ReleasePawns();
      if (Formation != null)
      {
        if (Presentation.PresentationGameObjectPoolController != null)
        {
          Presentation.PresentationGameObjectPoolController.Formation3DPool.ReturnObject(Formation);
        }
        else
        {
          UnityEngine.Object.Destroy(Formation.GameObject);
        }

        Formation = null;
      }

      if (PresentationEntityHolder != null)
      {
        // Clears the holder's link back to this unit before the holder field itself is dropped.
        PresentationEntityHolder.SwapPresentationUnitOwner(null);
      }

      PresentationEntityHolder = null;
      Pawns = null;
      PresentationUnitDefinition = null;
      UnitDefinition = null;
      PawnsGrid = null;
      EnemyToFace = null;
      PositionToFace = Cyrotor.Mercury.WorldPosition.Invalid;
      IsMoveAndAttack = false;
      CurrentMovementPath.Clear();
      WorkingPathLength = 0f;
      PresentationUnitDefinition = null;
      Random = null;
      movementDatas = null;
      variationGrid = null;
      doFaceEnemyParameters = null;
      doFaceEnemyUponCompletions = null;
      doOnNeighbourChanged_Initiator = null;
      doMoveAlongTiles_UponCompletion = null;
      doOnNeighbourChanged_UponCompletion = null;
      doSetPawnAnimationMetaState_UponCompletion = null;
      flipPawnsGrid_UponCompletion = null;
      formationOrientationChanged_UponCompletion = null;
      updateWaitForNoFightingFSMRunning_UponCompletion = null;
      updateWaitForNoMetaStateChange_UponCompletion = null;
      waitForPawnsMovementCompletion_UponCompletion = null;
      waitForPawnsMovement_UponCompletion = null;
    }

    /// <summary>
    /// Releases each pawn from the last to the first and empties the list, but keeps the list
    /// itself. IsLoaded is cleared first, so the availability waiters stop acting while pawns are
    /// rebuilt.
    /// </summary>
    public void ReleasePawns()
    {
      IsLoaded = false;
      if (Pawns != null)
      {
        for (int index = Pawns.Count - 1; index >= 0; index--)
        {
          Pawns[index].Release();
        }

        Pawns.Clear();
      }
    }

    /// <summary>
    /// Walks backwards because UnregisterPawn removes entries during the loop. Dead or null pawns
    /// are skipped. With triggerDeathAnim false, pawns are unregistered and vanish without playing
    /// a death.
    /// </summary>
    public void TriggerRelease(bool triggerDeathAnim)
    {
      for (int index = Pawns.Count - 1; index >= 0; index--)
      {
        PresentationPawn pawn = Pawns[index];
        if (pawn == null || pawn.IsDead)
        {
          continue;
        }

        if (triggerDeathAnim)
        {
          pawn.TriggerDeath(true, -1, null, null);
        }
        else
        {
          UnregisterPawn(pawn);
          pawn.TriggerDisappear();
        }
      }
    }

    /// <summary>
    /// Expected count = ceil(clamp01(health) × DummyCount). For example, 12 dummies at health 0.42
    /// give ceil(5.04) = 6. Any mismatch flags a deferred adjustment and tries it at once.
    /// </summary>
    public void UpdatePawnsCount()
    {
      if (UnityEngine.Mathf.CeilToInt(UnityEngine.Mathf.Clamp01(PresentationEntityHolder.GetHealthRatio()) * Formation.DummyCount) != Pawns.Count)
      {
        doUpdatePawnsCountWhenNotMoving = true;
        UpdatePawnsCountWhenNotMoving();
      }
    }

    /// <summary>
    /// True while a rotation or movement completion is still pending, unless the matching ignore
    /// flag is set.
    /// </summary>
    public bool IsWaitingForPawnAvailability(bool ignoreTurning = false, bool ignoreMoving = false, bool silent = true)
    {
      if (!ignoreTurning && WaitForPawnsAvailabilityRotation_UponCompletion != null)
      {
        return true;
      }

      if (!ignoreMoving && WaitForPawnsAvailabilityMovement_UponCompletion != null)
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// True while dead pawns still wait in the replacement queue.
    /// </summary>
    public bool IsFormationBalanceInProgress
    {
      get
      {
        return pawnsToReplace.Count > 0;
      }
    }

    public int PawnsToReplaceCount
    {
      get
      {
        return pawnsToReplace.Count;
      }
    }

    /// <summary>
    /// False when Pawns is null and true when it is empty. Null entries are skipped, and the first
    /// unavailable pawn ends the scan.
    /// </summary>
    public bool AreAllPawnsAvailable(bool ignoreTurning = false, bool ignoreMoving = false, bool ignorePendingFight = true, bool silent = true)
    {
      if (Pawns == null)
      {
        return false;
      }

      int count = Pawns.Count;
      for (int index = 0; index < count; index++)
      {
        PresentationPawn pawn = Pawns[index];
        if (pawn != null && !pawn.IsAvailable(ignoreTurning, ignoreMoving, ignorePendingFight, silent))
        {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Each of the IsAnyPawn queries returns false for a null list, skips null entries, and returns
    /// true at the first pawn that matches.
    /// </summary>
    public bool IsAnyPawnFighting()
    {
      if (Pawns == null)
      {
        return false;
      }

      int count = Pawns.Count;
      for (int index = 0; index < count; index++)
      {
        PresentationPawn pawn = Pawns[index];
        if (pawn != null && pawn.IsFighting)
        {
          return true;
        }
      }

      return false;
    }

    public bool IsAnyPawnDoingFightSequence()
    {
      if (Pawns == null)
      {
        return false;
      }

      int count = Pawns.Count;
      for (int index = 0; index < count; index++)
      {
        PresentationPawn pawn = Pawns[index];
        if (pawn != null && pawn.CurrentFightSequence != FightType.None)
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// isMovingAlongTilesOnly is passed to each pawn, so the end-of-path wait can ignore moves that
    /// are not along tiles.
    /// </summary>
    public bool IsAnyPawnMoving(bool isMovingAlongTilesOnly = false)
    {
      // A null Pawns list counts as empty here instead of returning early.
      int count = Pawns?.Count ?? 0;
      for (int index = 0; index < count; index++)
      {
        PresentationPawn pawn = Pawns[index];
        if (pawn != null && pawn.IsMoving(false, isMovingAlongTilesOnly))
        {
          return true;
        }
      }

      return false;
    }

    public bool IsAnyPawnCharging()
    {
      if (Pawns == null)
      {
        return false;
      }

      int count = Pawns.Count;
      for (int index = 0; index < count; index++)
      {
        PresentationPawn pawn = Pawns[index];
        if (pawn != null && pawn.IsCharging)
        {
          return true;
        }
      }

      return false;
    }

    public bool IsAnyPawnTurning()
    {
      if (Pawns == null)
      {
        return false;
      }

      int count = Pawns.Count;
      for (int index = 0; index < count; index++)
      {
        PresentationPawn pawn = Pawns[index];
        if (pawn != null && pawn.IsTurning)
        {
          return true;
        }
      }

      return false;
    }

    public bool IsAnyPawnFacing()
    {
      if (Pawns == null)
      {
        return false;
      }

      int count = Pawns.Count;
      for (int index = 0; index < count; index++)
      {
        PresentationPawn pawn = Pawns[index];
        if (pawn != null && pawn.IsFacingEnemy())
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Mean world height of the non-null pawns. It is 0 when there are none.
    /// </summary>
    public float GetPawnsAverageHeight()
    {
      if (Pawns == null)
      {
        return 0f;
      }

      float heightSum = 0f;
      int pawnCount = 0;
      int count = Pawns.Count;
      for (int index = 0; index < count; index++)
      {
        PresentationPawn pawn = Pawns[index];
        if (pawn != null)
        {
          heightSum += pawn.Transform.position.y;
          pawnCount++;
        }
      }

      if (pawnCount == 0)
      {
        return 0f;
      }

      return heightSum / pawnCount;
    }

    /// <summary>
    /// True if any pawn avoids static rotation when the unit faces something. Facing code then
    /// keeps the formation angle, or narrows the allowed turn for ranged units.
    /// </summary>
    public bool IsAvoidUnitFacingStaticRotation()
    {
      for (int index = Pawns.Count - 1; index >= 0; index--)
      {
        if (Pawns[index].AvoidUnitFacingStaticRotation)
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Checks every reason instead of stopping at the first, so an optional builder collects the
    /// full list. Each pawn's own blocking state is added at the end.
    /// </summary>
    public bool IsExecutingBlockingActionBattle(System.Text.StringBuilder str = null)
    {
      bool isBlocking = false;
      if (!IsLoaded)
      {
        str?.AppendFormat(" - invalid or not loaded presentation unit {0}.\n", GUID);
        isBlocking = true;
      }

      if (doUpdateDoOnNeighbourChangedWait)
      {
        str?.AppendFormat(" - neighbor change for {0}.\n", this);
        isBlocking = true;
      }

      if (MoveAlongTilesState != Cyrotor.Mercury.Presentation.PresentationUnit.MoveAlongPathState.None)
      {
        str?.AppendFormat(" -  moving ({0}) for {1}.\n", MoveAlongTilesState, this);
        isBlocking = true;
      }

      if (waitForPawnsMovementCompletion_UponCompletion != null)
      {
        str?.AppendFormat(" - waitForPawnsMovementCompletion {0}.\n", this);
        isBlocking = true;
      }

      for (int index = Pawns.Count - 1; index >= 0; index--)
      {
        if (Pawns[index].IsExecutingBlockingActionForBattle(str))
        {
          isBlocking = true;
        }
      }

      return isBlocking;
    }

    /// <summary>
    /// Builds the formation and the slot tables from the definition. The steps run in order: pick
    /// the definition, init and sort dummies, jitter them, size the grids, apply slot restrictions,
    /// and build the animation info. InstantiatePawns relies on all of these being ready.
    /// </summary>
    private void InitializePawnsAndFormations()
    {
      MovementType = Cyrotor.Mercury.Data.World.UnitMovementType.Idle;
      Cyrotor.Mercury.Data.PresentationFormationDefinition formationDefinition = PresentationUnitDefinition.PresentationFormationDefinition.GetDatatableElement<Cyrotor.Mercury.Data.PresentationFormationDefinition>();
      // In mono-pawn mode, uses the low-spec formation definition when one is named.
      if (Presentation.PresentationEntityFactoryController.MonoPawnMode && !Cyrotor.StaticString.IsNullOrEmpty(formationDefinition.LowSpecFormationDefinition.ElementName))
      {
        formationDefinition = formationDefinition.LowSpecFormationDefinition.GetDatatableElement<Cyrotor.Mercury.Data.PresentationFormationDefinition>();
      }

      // Reuses the existing formation object on a rebuild, such as a naval swap, and pulls a new
      // one from the pool otherwise.
      if (Formation == null)
      {
        Formation = Presentation.PresentationGameObjectPoolController.Formation3DPool.PullObject();
      }

      Cyrotor.Mercury.Data.World.FormationHelper.InitializeFormation3DForDefinition(Formation, PresentationEntityHolder.Transform, formationDefinition);
      Formation.BuildDummiesGrid();
      // Sorts by coordinate so that dummy indexes follow grid order.
      Cyrotor.AllocFreeSorter.Sort<Cyrotor.Mercury.Data.PresentationUnitFormationDummy>(Formation.Dummies, Formation.DummyCount, new Cyrotor.AllocFreeSorter.Compare<Cyrotor.Mercury.Data.PresentationUnitFormationDummy>(Cyrotor.Mercury.Data.PresentationUnitFormationDummy.CompareDummiesByCoordinate));
      float minDistance = PresentationUnitDefinition.MinDistanceBetweenFormationDummies;
      int attemptCount = 0;
      int dummyCount = Formation.DummyCount;
      // Gives each dummy a random offset and turn when there are several. If it lands within
      // minDistance of an earlier dummy, dummyIndex-- makes the next pass redraw the same dummy.
      // attemptCount counts every pass over all dummies, so after 100 passes conflicts are logged
      // and the position is kept.
      for (int dummyIndex = 0; dummyIndex < dummyCount; dummyIndex++)
      {
        Cyrotor.Mercury.Data.PresentationUnitFormationDummy dummy = Formation.Dummies[dummyIndex];
        if (dummyCount > 1)
        {
          dummy.LocalTranslation(GetRandomDummyOffset(true));
          dummy.LocalRotation(GetRandomDummyAngleOffset(true));
        }

        UnityEngine.Vector3 dummyPosition = dummy.Transform.position;
        for (int otherIndex = 0; otherIndex <= dummyIndex; otherIndex++)
        {
          if (dummyIndex != otherIndex && minDistance > 0f && UnityEngine.Vector3.Distance(dummyPosition, Formation.Dummies[otherIndex].Transform.position) <= minDistance)
          {
            if (attemptCount < 100)
            {
              dummyIndex--;
              break;
            }

            Cyrotor.Diagnostics.LogWarning(string.Format("Impossible to respect the minimum distance between dummies for formation {0}", Formation));
          }
        }

        attemptCount++;
      }

      // Row count is the highest RowIndex + 1. For rows indexed 0, 1 and 2 the maximum is 2, so
      // rowsCount is 3.
      rowsCount = 0;
      for (int index = 0; index < Formation.DummyCount; index++)
      {
        rowsCount = System.Math.Max(rowsCount, Formation.Dummies[index].RowIndex);
      }

      rowsCount++;
      columnsCountPerRow = new int[rowsCount];
      for (int index = 0; index < Formation.DummyCount; index++)
      {
        Cyrotor.Mercury.Data.PresentationUnitFormationDummy dummy = Formation.Dummies[index];
        columnsCountPerRow[dummy.RowIndex] = System.Math.Max(columnsCountPerRow[dummy.RowIndex], dummy.ColumnIndex);
      }

      // Allocates each row with columnsCountPerRow[row] + 1 slots. slotCount adds them up so the
      // total can be checked against the dummy count below.
      int slotCount = 0;
      PawnsGrid = new PresentationPawn[rowsCount][];
      variationGrid = new Cyrotor.Mercury.Presentation.PresentationUnit.VariationBySlot[rowsCount][];
      for (int row = 0; row < rowsCount; row++)
      {
        int columnCount = columnsCountPerRow[row] + 1;
        variationGrid[row] = new Cyrotor.Mercury.Presentation.PresentationUnit.VariationBySlot[columnCount];
        for (int column = 0; column < columnCount; column++)
        {
          // -1 marks a slot whose pawn definition is not drawn yet. GetChosenIndex draws one on
          // demand.
          variationGrid[row][column].ChosenIndex = -1;
          variationGrid[row][column].Restriction = Cyrotor.Mercury.Data.World.FormationSlotRestriction.None;
        }

        PawnsGrid[row] = new PresentationPawn[columnCount];
        slotCount += columnCount;
      }

      // Assigns the defined restriction to each listed slot. Rows and columns come from data and
      // must fall inside the grid.
      Cyrotor.Mercury.Data.World.PresentationUnitDefinition.FormationRestriction[] restrictions = PresentationUnitDefinition.RestrictionPerSlot;
      int restrictionCount = restrictions == null ? 0 : restrictions.Length;
      for (int index = 0; index < restrictionCount; index++)
      {
        variationGrid[restrictions[index].Row][restrictions[index].Column].Restriction = restrictions[index].Restriction;
      }

      // A mismatch means dummy row and column indexes are missing or duplicated.
      if (Formation.DummyCount != slotCount)
      {
        Cyrotor.Diagnostics.LogError("Dummies in formation " + Formation.name + " have incorrect indexes.");
      }

      if (PresentationUnitDefinition.FormationBehaviour != null)
      {
        // Animation info is built from the orientation-0 grid. Other orientations read it through
        // GetFormationAnimationInfoFor, which clamps to this grid's size.
        Cyrotor.Mercury.Data.PresentationUnitFormationDummy[][] dummiesGrid = Formation.DummiesGridPerOrientation[0];
        formationAnimationInfoGrid = new Cyrotor.Mercury.Data.FormationAnimationInfo[dummiesGrid.Length][];
        for (int row = 0; row < dummiesGrid.Length; row++)
        {
          formationAnimationInfoGrid[row] = new Cyrotor.Mercury.Data.FormationAnimationInfo[dummiesGrid[row].Length];
        }

        for (int dummyIndex = 0; dummyIndex < Formation.DummyCount; dummyIndex++)
        {
          Cyrotor.Mercury.Data.PresentationUnitFormationDummy dummy = Formation.Dummies[dummyIndex];
          // Explicit per-dummy infos take precedence. A dummy not listed keeps a default
          // FormationAnimationInfo.
          if (PresentationUnitDefinition.FormationBehaviour.DummyAnimationInfos != null && PresentationUnitDefinition.FormationBehaviour.DummyAnimationInfos.Length != 0)
          {
            foreach (Cyrotor.Mercury.Data.FormationBehaviourDefinition.DummyFormationAnimationInfo dummyAnimationInfo in PresentationUnitDefinition.FormationBehaviour.DummyAnimationInfos)
            {
              if (dummy.RowIndex == dummyAnimationInfo.Row && dummy.ColumnIndex == dummyAnimationInfo.Column)
              {
                formationAnimationInfoGrid[dummy.RowIndex][dummy.ColumnIndex] = new Cyrotor.Mercury.Data.FormationAnimationInfo { MetaState = dummyAnimationInfo.MetaState, SubState = dummyAnimationInfo.SubState };
                break;
              }
            }
          }
          else
          {
            // Otherwise one info per line. Rows past the last line reuse the last entry: with 3
            // entries, a dummy in row 4 gets entry 2.
            Cyrotor.Mercury.Data.FormationAnimationInfo[] lineAnimationInfos = PresentationUnitDefinition.FormationBehaviour.LineAnimationInfos;
            int lastLineIndex = lineAnimationInfos.Length - 1;
            for (int lineIndex = 0; lineIndex < lineAnimationInfos.Length; lineIndex++)
            {
              if (dummy.RowIndex == lineIndex || (dummy.RowIndex > lastLineIndex && lineIndex == lastLineIndex))
              {
                formationAnimationInfoGrid[dummy.RowIndex][dummy.ColumnIndex] = lineAnimationInfos[lineIndex];
                break;
              }
            }
          }

          // Keeps the smallest priority seen, which defines the front slots.
          int priority = formationAnimationInfoGrid[dummy.RowIndex][dummy.ColumnIndex].GetPriority();
          if (priority < HighestDummyPriority)
          {
            HighestDummyPriority = priority;
          }
        }

        return;
      }

      formationAnimationInfoGrid = null;
      HighestDummyPriority = int.MaxValue;
    }

    /// <summary>
    /// A single pawn gets no delay. Draws of 0.01 or less count as 0.
    /// </summary>
    public float GetAnimationRandomDelay()
    {
      if (Pawns != null && Pawns.Count > 1)
      {
        float delay = Cyrotor.Mercury.RandomExtension.NextFloat(Random, PresentationUnitDefinition.CoordinationValues.AnimationDelay);
        if (delay > 0.01f)
        {
          return delay;
        }
      }

      return 0f;
    }

    /// <summary>
    /// Reads the holder's safe state and pushes it to the pawns with a random delay and no
    /// completion.
    /// </summary>
    public void UpdatePawnsAnimationMetaState()
    {
      IsSafe = PresentationEntityHolder.IsSafe();
      DoSetPawnAnimationMetaState(IsSafe, true, null);
    }

    /// <summary>
    /// Flips the grid to the angle, with animation update and delay, and turns the pawns toward
    /// their dummies only if the flip did something. Teleport completes at once. Other modes wait
    /// until all pawns are available and the holder is neither locked by an order nor delayed by
    /// battle.
    /// </summary>
    public void DoRotateToAngle(int angle, Cyrotor.Mercury.Presentation.FormationMoveBehaviour moveType = Cyrotor.Mercury.Presentation.FormationMoveBehaviour.MoveToDummyFormation, Cyrotor.Mercury.Presentation.UnitActionComplete uponCompletion = null)
    {
      bool isTeleport = moveType == FormationMoveBehaviour.Teleport;
      if (FlipPawnsGrid(angle, moveType, true, true, null, 5f))
      {
        for (int index = Pawns.Count - 1; index >= 0; index--)
        {
          Pawns[index].DoRotateToDummy(true, 10f, RotationAnimationPolicy.Unset, null);
        }
      }

      if (!isTeleport)
      {
        WaitForPawnsAvailabilityRotation_UponCompletion += uponCompletion;
        UpdateWaitForPawnsAvailabilityRotation();
        return;
      }

      uponCompletion?.Invoke(this);
    }

    public void DoRotateToDirection(Cyrotor.Hexagon.Direction direction, Cyrotor.Mercury.Presentation.FormationMoveBehaviour moveType = Cyrotor.Mercury.Presentation.FormationMoveBehaviour.MoveToDummyFormation, Cyrotor.Mercury.Presentation.UnitActionComplete uponCompletion = null)
    {
      int angle = Cyrotor.Mercury.WorldPosition.GetAngleFromDirection(direction);
      DoRotateToAngle(angle, moveType, uponCompletion);
    }

    /// <summary>
    /// The completion is registered before the pawns start. The check after the loop then sees them
    /// already turning, so it does not fire too early.
    /// </summary>
    public void DoRotatePawns(ref Cyrotor.Mercury.Presentation.PresentationPawn.Rotate rotate, Cyrotor.Mercury.Presentation.UnitActionComplete uponCompletion = null)
    {
      WaitForPawnsAvailabilityRotation_UponCompletion += uponCompletion;
      int count = Pawns.Count;
      for (int index = 0; index < count; index++)
      {
        Pawns[index].DoRotate(ref rotate, null);
      }

      UpdateWaitForPawnsAvailabilityRotation();
    }

    /// <summary>
    /// Same pattern as DoRotatePawns, with each pawn turning toward its own dummy.
    /// </summary>
    public void DoRotatePawnsToDummy(bool delay, Cyrotor.Mercury.Presentation.UnitActionComplete uponCompletion = null)
    {
      WaitForPawnsAvailabilityRotation_UponCompletion += uponCompletion;
      int count = Pawns.Count;
      for (int index = 0; index < count; index++)
      {
        Pawns[index].DoRotateToDummy(delay, 10f, RotationAnimationPolicy.Unset, null);
      }

      UpdateWaitForPawnsAvailabilityRotation();
    }

    /// <summary>
    /// A teleport is needed unless the attacker moves and attacks along a path longer than two
    /// steps, with choreography time scale at most 1.
    /// </summary>
    public bool DoesNeedTeleportToReceiveCharge(Cyrotor.Mercury.Presentation.PresentationUnit attackerUnit, Cyrotor.Mercury.Presentation.PresentationBattle battle)
    {
      return !attackerUnit.IsMoveAndAttack || attackerUnit.CurrentMovementPath.StepCount <= 2 || battle.GetChoreographyTimescale() > 1f;
    }

    /// <summary>
    /// Subscribes to the pawn's death and applies the unit's current visibility.
    /// </summary>
    private void RegisterPawn(Cyrotor.Mercury.Presentation.PresentationPawn pawn)
    {
      Pawns.Add(pawn);
      pawn.PawnDeath += Pawn_OnPawnDeath;
      pawn.Display(IsVisible);
    }

    /// <summary>
    /// Clears the pawn's dummy before removing it, so the slot it held is free for refilling.
    /// </summary>
    private void UnregisterPawn(Cyrotor.Mercury.Presentation.PresentationPawn pawn)
    {
      pawn.SetDummy(null, true);
      Pawns.Remove(pawn);
      pawn.PawnDeath -= Pawn_OnPawnDeath;
    }

    /// <summary>
    /// Pawns.Count - 1 is used because the dying pawn stays in the list until the unregister at the
    /// end. Replacement is queued first, so PawnToReplaceData still reads the pawn's dummy before
    /// UnregisterPawn clears it.
    /// </summary>
    private void Pawn_OnPawnDeath(Cyrotor.Mercury.Presentation.PresentationPawn pawn)
    {
      if (PresentationUnitDefinition.FormationBehaviour != null && !IsFormationBroken)
      {
        BreakFormationIfNotEnoughPawns(Pawns.Count - 1);
        if (ShouldUseFormationBehaviour(false))
        {
          DoReplacePawnInFormation(pawn, true, null);
        }
      }

      UnregisterPawn(pawn);
    }

    public void ApplyAnimationSpeedMultiplier(float multiplier)
    {
      int count = Pawns.Count;
      for (int index = 0; index < count; index++)
      {
        Pawns[index].ApplyAnimationSpeedMultiplier(multiplier);
      }
    }

    /// <summary>
    /// Compares the attacker's travel time with a rough defender preparation time per pawn, and
    /// speeds up any pawn that would not be ready in time. For example, path 10 at speed 2 gives an
    /// attacker time of 5. Strafing 4 at speed 2 gives 2 + 1 = 3, plus 1 for being out of state,
    /// which is 4. At time scale 2 this becomes 4 × 1.6 = 6.4, which is at least 5, so the pawn is
    /// sped up by 6.4 × margin / 5.
    /// </summary>
    public void SetAnimationSpeedForChargeReception(Cyrotor.Mercury.Presentation.PresentationUnit attackerUnit, Cyrotor.Mercury.WorldPosition attackPosition)
    {
      // Without a computed path length, uses the straight distance between the two holders. A zero
      // or negative length leaves animation speeds unchanged.
      float pathLength = attackerUnit.WorkingPathLength > 0f ? attackerUnit.WorkingPathLength : UnityEngine.Vector3.Distance(attackerUnit.PresentationEntityHolder.Transform.position, PresentationEntityHolder.transform.position);
      if (pathLength < 0f || UnityEngine.Mathf.Approximately(pathLength, 0f))
      {
        return;
      }

      float attackerDuration = pathLength / UnitDefinitionExtension.GetSafeMovementSpeed(attackerUnit.UnitDefinition, 1f);
      float strafeSpeed = UnitDefinitionExtension.GetStrafeMovementSpeed(UnitDefinition);
      int count = Pawns.Count;
      for (int index = 0; index < count; index++)
      {
        PresentationPawn pawn = Pawns[index];
        float defenseDuration = 0f;
        if (pawn.ShouldUseFormationBehaviour())
        {
          // A formation pawn far enough from its dummy must strafe back first, which costs
          // distance / strafeSpeed plus a flat 1.
          float distance = UnityEngine.Vector3.Distance(PawnHelper.Flatten(pawn.Transform.position), PawnHelper.Flatten(pawn.Dummy.Transform.position));
          if (distance > pawn.GetMinimumDistanceForMovement(false))
          {
            defenseDuration += distance / strafeSpeed;
            defenseDuration++;
          }

          // One more unit of time if the pawn is not idle in every sub-pawn or is not already in
          // the expected meta state: Prepared for ranged pawns, Clash otherwise.
          Cyrotor.Mercury.Data.AnimationMetaState expectedMetaState = pawn.IsRangedPawn ? Cyrotor.Mercury.Data.AnimationMetaState.Prepared : Cyrotor.Mercury.Data.AnimationMetaState.Clash;
          if (!PresentationPawn.DoesAllSubPawnHaveStateID(pawn.SubPawns, pawn.IdleTag, TagMatchType.CurrentState, Cyrotor.Mercury.Data.World.PawnAnimationCapability.None, true) || pawn.AnimationMetaState != expectedMetaState)
          {
            defenseDuration++;
          }
        }
        else if ((pawn.AnimationCapabilitiesAny & Cyrotor.Mercury.Data.World.PawnAnimationCapability.ChargeReception) != 0)
        {
          defenseDuration++;
        }

        float timescale = PresentationEntityHolder.GetTimescale();
        if (timescale > 1f)
        {
          defenseDuration *= 1f + timescale * 0.3f;
        }

        if (!(defenseDuration < attackerDuration))
        {
          defenseDuration *= Presentation.PresentationChoreographyController.ChargeReceptionSpeedMultiplierMargin;
          pawn.SpeedUpAnimationUntilDefenseReady(defenseDuration / attackerDuration);
        }
      }
    }

    /// <summary>
    /// Breaks when the share of pawns drops below the minimum. For example, 5 pawns of 12 dummies
    /// is 0.417, which is below 0.5, so the formation breaks. Unbreakable or formation-less units
    /// are skipped.
    /// </summary>
    private void BreakFormationIfNotEnoughPawns(int pawnCount)
    {
      if (PresentationUnitDefinition.FormationBehaviour == null || PresentationUnitDefinition.FormationBehaviour.IsUnbreakable)
      {
        return;
      }

      if ((float)pawnCount / Formation.DummyCount < PresentationUnitDefinition.FormationBehaviour.MinimumPawnsPercentage)
      {
        BreakFormation();
      }
    }

    /// <summary>
    /// Does nothing if the formation is already broken. Living pawns are told first, then
    /// OnFormationBroken listeners.
    /// </summary>
    private void BreakFormation()
    {
      if (PresentationUnitDefinition.FormationBehaviour.IsUnbreakable)
      {
        Cyrotor.Diagnostics.LogError(string.Format("Formation {0} should never be broken.", PresentationUnitDefinition.FormationBehaviour));
        return;
      }

      if (IsFormationBroken)
      {
        return;
      }

      IsFormationBroken = true;
      int count = Pawns.Count;
      for (int index = 0; index < count; index++)
      {
        PresentationPawn pawn = Pawns[index];
        if (pawn != null && !pawn.IsDead)
        {
          pawn.OnFormationUnitBroken();
        }
      }

      OnFormationBroken?.Invoke(this);
    }

    /// <summary>
    /// Scans the grid for the first empty slot and tries to fill it. A successful fill can shift
    /// several pawns, so the scan restarts from the top and ends once no empty slot can be filled.
    /// Without an info grid, empty slots use a fixed priority of 4. The closing turn loop runs only
    /// in the innermost call.
    /// </summary>
    private void DoBalanceFormationRecursive(bool movePawns, bool turnPawns)
    {
      Cyrotor.Mercury.Data.PresentationUnitFormationDummy[][] dummiesGrid = Formation.DummiesGridPerOrientation[FormationOrientationIndex];
      for (int row = 0; row < PawnsGrid.Length; row++)
      {
        for (int column = 0; column < PawnsGrid[row].Length; column++)
        {
          PresentationPawn pawn = PawnsGrid[row][column];
          if (pawn == null)
          {
            Cyrotor.Mercury.Data.PresentationUnitFormationDummy emptyDummy = dummiesGrid[row][column];
            int priority = formationAnimationInfoGrid != null ? GetFormationAnimationInfoFor(row, column).GetPriority() : 4;
            DoFillDummyInFormation(emptyDummy, priority, movePawns, null, null, 0.5f);
            if (PawnsGrid[row][column] != null)
            {
              DoBalanceFormationRecursive(movePawns, turnPawns);
              return;
            }
          }
          else if (turnPawns && FormationOrientationIndex == 0 && pawn.FormationAnimationInfo.GetPriority() == HighestDummyPriority)
          {
            pawn.DoRotateToDummy(false, 10f, RotationAnimationPolicy.Unset, null);
          }
        }
      }

      if (movePawns && FormationOrientationIndex == 0)
      {
        int count = Pawns.Count;
        for (int index = 0; index < count; index++)
        {
          Pawns[index].DoRotateToDummy(false, 10f, RotationAnimationPolicy.Unset, null);
        }
      }
    }

    /// <summary>
    /// Unbalanced only if, for the given direction, some front slot is empty while some back slot
    /// is filled at the same time. Front rank is read through the direction's coordinates, while
    /// emptiness is read from the dummy's current row and column.
    /// </summary>
    private bool IsFormationBalanced(int directionIndex)
    {
      if (!ShouldUseFormationBehaviour(false))
      {
        return true;
      }

      bool hasEmptyFrontSlot = false;
      bool hasFilledBackSlot = false;
      int dummyCount = Formation.DummyCount;
      for (int index = 0; index < dummyCount; index++)
      {
        Cyrotor.Mercury.Data.PresentationUnitFormationDummy dummy = Formation.Dummies[index];
        UnityEngine.Vector2Int coordinates = dummy.CoordinatesPerDirection[directionIndex];
        bool isFrontSlot = GetFormationAnimationInfoFor(coordinates.x, coordinates.y).GetPriority() == HighestDummyPriority;
        bool isEmpty = PawnsGrid[dummy.RowIndex][dummy.ColumnIndex] == null;
        hasEmptyFrontSlot |= isFrontSlot && isEmpty;
        hasFilledBackSlot |= !isFrontSlot && !isEmpty;
        if (hasEmptyFrontSlot && hasFilledBackSlot)
        {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Requires all requested bits on the same pawn, not bits spread across pawns.
    /// </summary>
    public bool DoesAnyPawnHaveAnimationCapability(Cyrotor.Mercury.Data.World.PawnAnimationCapability animationCapability)
    {
      for (int index = Pawns.Count - 1; index >= 0; index--)
      {
        if ((Pawns[index].AnimationCapabilitiesAny & animationCapability) == animationCapability)
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Two-step change. It stores the arguments, waits for running meta-state FSMs to finish,
    /// applies the change in the private overload, waits again, and then calls uponCompletion. A
    /// later call overwrites the arguments of an earlier one still waiting.
    /// </summary>
    public void DoSetPawnAnimationMetaState(bool isSafe, bool animationDelay, Cyrotor.Mercury.Presentation.UnitActionComplete uponCompletion = null)
    {
      doSetPawnAnimationMetaState_IsSafe = isSafe;
      doSetPawnAnimationMetaState_Delay = animationDelay;
      doSetPawnAnimationMetaState_UponCompletion = uponCompletion;
      updateWaitForNoMetaStateChange_UponCompletion = DoSetPawnAnimationMetaState;
      UpdateWaitForNoMetaStateChange();
    }

    /// <summary>
    /// A pawn is updated only if the unit's safe flag changed or the pawn's own Safe state differs
    /// from the target. Without pawns, or when going unsafe while the holder forbids fight
    /// animation, the completion runs at once.
    /// </summary>
    private void DoSetPawnAnimationMetaState(Cyrotor.Mercury.Presentation.PresentationUnit unit)
    {
      if (Pawns != null)
      {
        bool wasSafe = IsSafe;
        IsSafe = doSetPawnAnimationMetaState_IsSafe;
        if (IsSafe || PresentationEntityHolder.CanPawnsEnterFightAnimationState())
        {
          int count = Pawns.Count;
          for (int index = 0; index < count; index++)
          {
            PresentationPawn pawn = Pawns[index];
            bool isPawnSafe = pawn.AnimationMetaState == Cyrotor.Mercury.Data.AnimationMetaState.Safe;
            if (wasSafe != IsSafe || isPawnSafe != IsSafe)
            {
              pawn.UpdateAnimationMetaState(doSetPawnAnimationMetaState_Delay, null);
            }
          }

          updateWaitForNoMetaStateChange_UponCompletion = doSetPawnAnimationMetaState_UponCompletion;
          UpdateWaitForNoMetaStateChange();
          return;
        }
      }

      doSetPawnAnimationMetaState_UponCompletion?.Invoke(this);
    }

    /// <summary>
    /// Completes only when no pawn's MetaStateFSM is running.
    /// </summary>
    private void UpdateWaitForNoMetaStateChange()
    {
      if (updateWaitForNoMetaStateChange_UponCompletion == null)
      {
        return;
      }

      for (int index = Pawns.Count - 1; index >= 0; index--)
      {
        if (Pawns[index].MetaStateFSM.IsRunning)
        {
          return;
        }
      }

      // Clears the slot before invoking, so a callback that installs a new waiter, as the private
      // overload does, keeps it.
      UnitActionComplete uponCompletion = updateWaitForNoMetaStateChange_UponCompletion;
      updateWaitForNoMetaStateChange_UponCompletion = null;
      uponCompletion.Invoke(this);
    }

    /// <summary>
    /// Sets every pawn's sub state, then waits until no FightingFSM is running before calling
    /// uponCompletion.
    /// </summary>
    private void DoUpdatePawnsAnimationSubState(bool delay, Cyrotor.Mercury.Presentation.UnitActionComplete uponCompletion)
    {
      int count = Pawns.Count;
      for (int index = 0; index < count; index++)
      {
        Pawns[index].UpdateAnimationSubState(delay, null);
      }

      updateWaitForNoFightingFSMRunning_UponCompletion = uponCompletion;
      UpdateWaitForNoFightingFSMRunning();
    }

    private void UpdateWaitForNoFightingFSMRunning()
    {
      if (updateWaitForNoFightingFSMRunning_UponCompletion == null)
      {
        return;
      }

      for (int index = Pawns.Count - 1; index >= 0; index--)
      {
        if (Pawns[index].FightingFSM.IsRunning)
        {
          return;
        }
      }

      updateWaitForNoFightingFSMRunning_UponCompletion.Invoke(this);
      updateWaitForNoFightingFSMRunning_UponCompletion = null;
    }

    /// <summary>
    /// Defers a neighbour's reaction until all pawns are available. enemyToFace and enemyToIgnore
    /// apply only to this first attempt; later polls from OnUpdate pass null and pick the enemy
    /// from the stored initiator.
    /// </summary>
    public void DoOnNeighbourChanged(Cyrotor.Mercury.Presentation.PresentationUnit initiator, bool delay, Cyrotor.Mercury.Presentation.FormationMoveBehaviour move, Cyrotor.Mercury.Presentation.PresentationUnit enemyToFace = null, Cyrotor.Mercury.Presentation.PresentationUnit enemyToIgnore = null, Cyrotor.Mercury.Presentation.UnitActionComplete uponCompletion = null)
    {
      doOnNeighbourChanged_Initiator = initiator;
      doOnNeighbourChanged_Delay = delay;
      doOnNeighbourChanged_MoveBehaviour = move;
      doOnNeighbourChanged_UponCompletion = uponCompletion;
      doUpdateDoOnNeighbourChangedWait = true;
      UpdateDoOnNeighbourChangedWait(enemyToFace, enemyToIgnore);
    }

    /// <summary>
    /// Once the unit is loaded and all pawns are free, either completes at once if the unit cannot
    /// face enemies, or faces the chosen enemy, or returns to safe state. Each path then updates
    /// the sub state before the caller's completion runs.
    /// </summary>
    private void UpdateDoOnNeighbourChangedWait(Cyrotor.Mercury.Presentation.PresentationUnit enemyToFace = null, Cyrotor.Mercury.Presentation.PresentationUnit enemyToIgnore = null)
    {
      if (!doUpdateDoOnNeighbourChangedWait)
      {
        return;
      }

      if (!IsLoaded)
      {
        return;
      }

      if (!AreAllPawnsAvailable(false, false, true, true))
      {
        return;
      }

      if (PresentationEntityHolder == null || !PresentationEntityHolder.CanUnitFaceEnemy())
      {
        doUpdateDoOnNeighbourChangedWait = false;
        doOnNeighbourChanged_UponCompletion?.Invoke(this);
        return;
      }

      // Sets the facing target to the unit found and clears the position target, so the two fields
      // do not both hold a target.
      PresentationUnit enemy = enemyToFace ?? GetEnemyToFace(doOnNeighbourChanged_Initiator, false, enemyToIgnore);
      EnemyToFace = enemy;
      PositionToFace = Cyrotor.Mercury.WorldPosition.Invalid;
      if (enemy != null)
      {
        DoFaceEnemy(enemy, enemy.GetCurrentDestination(), true, doOnNeighbourChanged_MoveBehaviour, FaceEnemyBehaviourFlag.Rotate, DoOnNeighbourChanged_UpdateSubState, 1f);
      }
      else
      {
        DoSetPawnAnimationMetaState(true, false, DoOnNeighbourChanged_UpdateSubState);
      }

      doUpdateDoOnNeighbourChangedWait = false;
    }

    private void DoOnNeighbourChanged_UpdateSubState(Cyrotor.Mercury.Presentation.PresentationUnit unit)
    {
      DoUpdatePawnsAnimationSubState(doOnNeighbourChanged_Delay, doOnNeighbourChanged_UponCompletion);
    }

    /// <summary>
    /// Stores the request and tries it at once. If it cannot start yet, OnUpdate retries through
    /// UpdateWaitForFacingEnemyAvailability.
    /// </summary>
    public void DoFaceEnemy(Cyrotor.Mercury.Presentation.PresentationUnit enemy, Cyrotor.Mercury.WorldPosition enemyPosition, bool useDummyAngle, Cyrotor.Mercury.Presentation.FormationMoveBehaviour moveBehaviour, Cyrotor.Mercury.Presentation.FaceEnemyBehaviourFlag faceEnemyBehaviour = Cyrotor.Mercury.Presentation.FaceEnemyBehaviourFlag.Rotate, Cyrotor.Mercury.Presentation.UnitActionComplete uponCompletion = null, float epsilon = 1f)
    {
      doFaceEnemyParameters = new UnitActionFaceEnemyParameters(enemy, enemyPosition, useDummyAngle, moveBehaviour, faceEnemyBehaviour, epsilon);
      doFaceEnemyUponCompletions.Add(uponCompletion);
      UpdateWaitForFacingEnemyAvailability();
    }

    /// <summary>
    /// Faces the enemy's current tile, with the default epsilon of 1.
    /// </summary>
    public void DoFaceEnemy(Cyrotor.Mercury.Presentation.PresentationUnit enemy, bool useDummyAngle, Cyrotor.Mercury.Presentation.FormationMoveBehaviour moveBehaviour, Cyrotor.Mercury.Presentation.FaceEnemyBehaviourFlag faceEnemyBehaviour, Cyrotor.Mercury.Presentation.UnitActionComplete uponCompletion = null)
    {
      DoFaceEnemy(enemy, enemy.WorldPosition, useDummyAngle, moveBehaviour, faceEnemyBehaviour, uponCompletion, 1f);
    }

    /// <summary>
    /// Waits until no grid flip is pending, the unit is loaded, all pawns are free (turning is
    /// ignored) and no previous face is still running. An empty pawn list or an immobile holder
    /// completes without turning.
    /// </summary>
    private void UpdateWaitForFacingEnemyAvailability()
    {
      if (doFaceEnemyParameters == null)
      {
        return;
      }

      if (flipPawnsGrid_CompletionCount > 0)
      {
        return;
      }

      if (!IsLoaded || !AreAllPawnsAvailable(true, false, true, true) || doWaitForPawnFaceEnemyCompletion)
      {
        return;
      }

      if ((Pawns != null && Pawns.Count == 0) || PresentationEntityHolder.IsImmobileUnit())
      {
        doFaceEnemyParameters = null;
        InvokeAllFaceEnemyUponCompletions();
        return;
      }

      OnReadyToFaceEnemy();
    }

    /// <summary>
    /// Every stored callback is invoked, null entries skipped, and the list is emptied so the next
    /// request starts fresh.
    /// </summary>
    private void InvokeAllFaceEnemyUponCompletions()
    {
      int count = doFaceEnemyUponCompletions.Count;
      for (int index = 0; index < count; index++)
      {
        doFaceEnemyUponCompletions[index]?.Invoke(this);
      }

      doFaceEnemyUponCompletions.Clear();
    }

    /// <summary>
    /// Works out the angle to the enemy, flips the grid if it differs, picks the fight meta state,
    /// and hands the request to the pawns. Teleport finishes here; other modes wait until no pawn
    /// is still facing.
    /// </summary>
    private void OnReadyToFaceEnemy()
    {
      int pawnCount = Pawns.Count;
      PresentationUnit enemy = doFaceEnemyParameters.Enemy;
      Cyrotor.Mercury.WorldPosition enemyPosition = doFaceEnemyParameters.EnemyPosition;
      bool useDummyAngle = doFaceEnemyParameters.UseDummyAngle;
      FormationMoveBehaviour moveBehaviour = doFaceEnemyParameters.MoveBehaviour;
      FaceEnemyBehaviourFlag faceEnemyBehaviour = doFaceEnemyParameters.FaceEnemyBehaviour;
      float epsilon = doFaceEnemyParameters.Epsilon;
      bool isGettingMeleeAttacked = (faceEnemyBehaviour & FaceEnemyBehaviourFlag.IsGettingMeleeAttacked) == FaceEnemyBehaviourFlag.IsGettingMeleeAttacked;
      // Static rotation is skipped unless the unit is melee attacked or teleports. The angle then
      // stays 0 and mustRotate is false.
      bool avoidRotation = !isGettingMeleeAttacked && moveBehaviour != FormationMoveBehaviour.Teleport && IsAvoidUnitFacingStaticRotation();
      int angle = 0;
      if (!avoidRotation)
      {
        if ((faceEnemyBehaviour & FaceEnemyBehaviourFlag.UseRealWorldAngle) != 0)
        {
          angle = Presentation.PresentationWorldController.GetWorldAngleBetweenPositions(WorldPosition, enemyPosition);
        }
        else
        {
          angle = WorldPosition.GetHexagonAngleToPosition(enemyPosition);
        }
      }

      bool mustRotate = !avoidRotation && FormationAngle != angle;
      // A unit without an active formation behaviour cannot move to formation dummies, so it
      // switches to a new orientation instead.
      if (moveBehaviour == FormationMoveBehaviour.MoveToDummyFormation && !IsFormation(false))
      {
        moveBehaviour = FormationMoveBehaviour.NewOrientation;
      }

      if (mustRotate)
      {
        FlipPawnsGrid(angle, moveBehaviour, false, false, null, epsilon);
      }
      else
      {
        // No turn is needed, so the Rotate flag is removed before the behaviour is passed on to
        // the pawns.
        faceEnemyBehaviour &= ~FaceEnemyBehaviourFlag.Rotate;
      }

      bool updateMetaState = (faceEnemyBehaviour & FaceEnemyBehaviourFlag.DontUpdateMetaState) != FaceEnemyBehaviourFlag.DontUpdateMetaState;
      if (updateMetaState)
      {
        // A melee-attacked unit goes to Clash. Otherwise the holder's preferred fight state is
        // used, and IsSafe follows it.
        Cyrotor.Mercury.Data.AnimationMetaState metaState = isGettingMeleeAttacked ? Cyrotor.Mercury.Data.AnimationMetaState.Clash : PresentationEntityHolder.GetPreferredFightAnimationMetaState();
        IsSafe = metaState == Cyrotor.Mercury.Data.AnimationMetaState.Safe;
      }

      if (moveBehaviour != FormationMoveBehaviour.Teleport)
      {
        if (moveBehaviour == FormationMoveBehaviour.MoveToDummyFormation || moveBehaviour == FormationMoveBehaviour.MoveToDummy)
        {
          // Dummy-based moves reset to orientation 0 so the dummies line up with the new formation
          // angle.
          OnFormationOrientationChanged(0, false, null);
        }

        for (int index = 0; index < pawnCount; index++)
        {
          Pawns[index].DoFaceEnemy(enemy, enemyPosition, useDummyAngle, moveBehaviour, faceEnemyBehaviour, null, epsilon);
        }

        doFaceEnemyParameters = null;
        doWaitForPawnFaceEnemyCompletion = true;
        UpdateWaitForPawnFaceEnemyCompletion();
        return;
      }

      if (updateMetaState)
      {
        for (int index = 0; index < pawnCount; index++)
        {
          Pawns[index].UpdateAnimationMetaState(false, null);
        }
      }

      doFaceEnemyParameters = null;
      InvokeAllFaceEnemyUponCompletions();
    }

    /// <summary>
    /// Completes the face request once no pawn reports IsFacingEnemy.
    /// </summary>
    private void UpdateWaitForPawnFaceEnemyCompletion()
    {
      if (!doWaitForPawnFaceEnemyCompletion)
      {
        return;
      }

      int count = Pawns.Count;
      for (int index = 0; index < count; index++)
      {
        if (Pawns[index] != null && Pawns[index].IsFacingEnemy())
        {
          return;
        }
      }

      doWaitForPawnFaceEnemyCompletion = false;
      doFaceEnemyParameters = null;
      InvokeAllFaceEnemyUponCompletions();
    }

    /// <summary>
    /// Releases every pending wait at once. Counters are zeroed and the stored completions invoked,
    /// so callers blocked on a flip, an orientation change, a face or a neighbour reaction carry
    /// on. Pawn completions arriving afterwards find zero counters and do nothing.
    /// </summary>
    private void CancelAllAsyncWait()
    {
      formationOrientationChanged_PawnCountCompletion = 0;
      if (formationOrientationChanged_UponCompletion != null)
      {
        formationOrientationChanged_UponCompletion.Invoke(this);
        formationOrientationChanged_UponCompletion = null;
      }

      flipPawnsGrid_CompletionCount = 0;
      if (flipPawnsGrid_UponCompletion != null)
      {
        flipPawnsGrid_UponCompletion.Invoke(this);
        flipPawnsGrid_UponCompletion = null;
      }

      if (doWaitForPawnFaceEnemyCompletion)
      {
        doWaitForPawnFaceEnemyCompletion = false;
        InvokeAllFaceEnemyUponCompletions();
      }

      if (doUpdateDoOnNeighbourChangedWait)
      {
        doUpdateDoOnNeighbourChangedWait = false;
        doOnNeighbourChanged_UponCompletion?.Invoke(this);
      }
    }

    /// <summary>
    /// Switches to another dummy grid. PawnsGrid is rebuilt empty with rows sized to that grid and
    /// is not refilled here. Dummies take the new coordinates and the formation angle plus a random
    /// offset. The completion fires once every pawn has reported.
    /// </summary>
    public void OnFormationOrientationChanged(int formationOrientationIndex, bool updateAnimState, Cyrotor.Mercury.Presentation.UnitActionComplete uponCompletion = null)
    {
      if (formationOrientationIndex == FormationOrientationIndex)
      {
        uponCompletion?.Invoke(this);
        return;
      }

      // An index the formation does not define is logged and completed at once, leaving the
      // orientation unchanged.
      if (Formation.DummiesGridPerOrientation.Length <= formationOrientationIndex)
      {
        Cyrotor.Diagnostics.LogError("{0}'s formation '{1}' has no formationOrientationIndex for {2}", new object[] { this, Formation, formationOrientationIndex });
        uponCompletion?.Invoke(this);
        return;
      }

      FormationOrientationIndex = formationOrientationIndex;
      formationOrientationChanged_UponCompletion = uponCompletion;
      Cyrotor.Mercury.Data.PresentationUnitFormationDummy[][] dummiesGrid = Formation.DummiesGridPerOrientation[formationOrientationIndex];
      PawnsGrid = new PresentationPawn[dummiesGrid.Length][];
      for (int row = dummiesGrid.Length - 1; row >= 0; row--)
      {
        PawnsGrid[row] = new PresentationPawn[dummiesGrid[row].Length];
      }

      for (int dummyIndex = Formation.DummyCount - 1; dummyIndex >= 0; dummyIndex--)
      {
        Formation.Dummies[dummyIndex].UpdateCoordinatesFromDirection(formationOrientationIndex);
        Formation.Dummies[dummyIndex].Transform.eulerAngles = (FormationAngle + GetRandomDummyAngleOffset(false)) * UnityEngine.Vector3.up;
      }

      int pawnCount = Pawns.Count;
      formationOrientationChanged_PawnCountCompletion = pawnCount;
      PawnActionComplete pawnCompleted = FormationOrientationChanged_PawnCompleted;
      for (int index = 0; index < pawnCount; index++)
      {
        Pawns[index].OnDummyCoordinatesChanged(false, pawnCompleted);
      }

      if (!updateAnimState)
      {
        return;
      }

      // When the animation state is also updated, each pawn reports twice, so the counter is
      // raised by the pawn count again.
      formationOrientationChanged_PawnCountCompletion += pawnCount;
      for (int index = 0; index < pawnCount; index++)
      {
        Pawns[index].UpdateAnimationMetaState(false, pawnCompleted);
      }
    }

    private void FormationOrientationChanged_PawnCompleted(Cyrotor.Mercury.Presentation.PresentationPawn pawn)
    {
      formationOrientationChanged_PawnCountCompletion--;
      if (formationOrientationChanged_PawnCountCompletion == 0)
      {
        formationOrientationChanged_UponCompletion?.Invoke(this);
      }
    }

    /// <summary>
    /// Sorts by row first (front first), then by distance from the row's middle, truncated to an
    /// integer. In a row of 5 the middle is 2.5, so column 0 gives 2 and column 2 gives 0: central
    /// pawns sort first.
    /// </summary>
    public static int ComparePawnsByGridPosition(Cyrotor.Mercury.Presentation.PresentationPawn left, Cyrotor.Mercury.Presentation.PresentationPawn right)
    {
      int rowComparison = left.FormationRow.CompareTo(right.FormationRow);
      if (rowComparison == 0)
      {
        int leftDistanceToCenter = (int)UnityEngine.Mathf.Abs(left.PresentationUnit.PawnsGrid[left.FormationRow].Length / 2f - left.FormationColumn);
        int rightDistanceToCenter = (int)UnityEngine.Mathf.Abs(right.PresentationUnit.PawnsGrid[right.FormationRow].Length / 2f - right.FormationColumn);
        return leftDistanceToCenter.CompareTo(rightDistanceToCenter);
      }

      return rowComparison;
    }

    /// <summary>
    /// Lower priority value sorts first, which puts front slots first. Ties fall back to the row
    /// index.
    /// </summary>
    public int CompareDummiesByPriority(Cyrotor.Mercury.Data.PresentationUnitFormationDummy left, Cyrotor.Mercury.Data.PresentationUnitFormationDummy right)
    {
      int leftPriority = GetFormationAnimationInfoFor(left.RowIndex, left.ColumnIndex).GetPriority();
      int rightPriority = GetFormationAnimationInfoFor(right.RowIndex, right.ColumnIndex).GetPriority();
      int priorityComparison = leftPriority.CompareTo(rightPriority);
      if (priorityComparison == 0)
      {
        return left.RowIndex.CompareTo(right.RowIndex);
      }

      return priorityComparison;
    }

    /// <summary>
    /// Needs an active formation, more than one pawn, and the holder's agreement.
    /// </summary>
    public bool ShouldUseFormationBehaviour(bool ignoreFormationBroken = false)
    {
      if (!IsFormation(ignoreFormationBroken))
      {
        return false;
      }

      if (Pawns == null || Pawns.Count <= 1)
      {
        return false;
      }

      return PresentationEntityHolder.ShouldUseFormationBehaviour();
    }

    /// <summary>
    /// A formation needs a behaviour with a prepared state. A broken one counts only when
    /// ignoreFormationBroken is set.
    /// </summary>
    public bool IsFormation(bool ignoreFormationBroken = false)
    {
      if (PresentationUnitDefinition.FormationBehaviour == null)
      {
        return false;
      }

      if (!PresentationUnitDefinition.FormationBehaviour.HasPreparedBehaviour)
      {
        return false;
      }

      if (IsFormationBroken && !ignoreFormationBroken)
      {
        return false;
      }

      return true;
    }

    public Cyrotor.Mercury.Data.PresentationUnitFormationDummy GetDummyAtCoordinate(int row, int column)
    {
      return Formation.DummiesGridPerOrientation[FormationOrientationIndex][row][column];
    }

    /// <summary>
    /// Mirrors the column inside its row. With a highest column index of 4, column 1 maps to column
    /// 3.
    /// </summary>
    public Cyrotor.Mercury.Data.PresentationUnitFormationDummy GetVerticalSymmetryDummy(Cyrotor.Mercury.Data.PresentationUnitFormationDummy dummy)
    {
      int symmetricColumn = columnsCountPerRow[dummy.RowIndex] - dummy.ColumnIndex;
      return GetDummyAtCoordinate(dummy.RowIndex, symmetricColumn);
    }

    /// <summary>
    /// Moves the transform along movevector and returns the new fraction of the vector covered. The
    /// move is cut at the segment end, but the returned value is not. For example, length 10,
    /// fraction 0.5 and distance 8 give (5 + 8) / 10 = 1.3, with a move of only 5. A zero-length
    /// vector returns 1; a zero distance returns the old fraction.
    /// </summary>
    public static float PerformMovementStep(UnityEngine.Transform transform, UnityEngine.Vector3 movevector, float moveDistance, float formerDistancePercent)
    {
      float moveLength = movevector.magnitude;
      if (moveDistance > 0f && moveLength > 0f)
      {
        float formerDistance = formerDistancePercent * moveLength;
        float newDistancePercent = (formerDistance + moveDistance) / moveLength;
        if (newDistancePercent > 1f)
        {
          moveDistance = moveLength - formerDistance;
        }

        transform.Translate(movevector * (moveDistance / moveLength), UnityEngine.Space.World);
        return newDistancePercent;
      }

      if (!(moveLength > 0f))
      {
        return 1f;
      }

      return formerDistancePercent;
    }

    /// <summary>
    /// Clamps to the info grid's size, so other orientations or larger indexes reuse edge cells:
    /// row 5 on a 3-row grid reads row 2.
    /// </summary>
    public Cyrotor.Mercury.Data.FormationAnimationInfo GetFormationAnimationInfoFor(int row, int column)
    {
      Cyrotor.Mercury.Data.FormationAnimationInfo[][] animationInfoGrid = formationAnimationInfoGrid;
      if (animationInfoGrid != null)
      {
        int clampedRow = UnityEngine.Mathf.Min(row, animationInfoGrid.Length - 1);
        int clampedColumn = UnityEngine.Mathf.Min(column, animationInfoGrid[clampedRow].Length - 1);
        return animationInfoGrid[clampedRow][clampedColumn];
      }

      return Cyrotor.Mercury.Data.FormationAnimationInfo.Empty;
    }

    /// <summary>
    /// Dummies are sorted by priority so front slots pick first from the pool of pawns. Binding
    /// stops when pawns run out, leaving back dummies unbound. A zero formationPosition means the
    /// current dummy transforms are used.
    /// </summary>
    public void BindDummiesToNearestPawns(UnityEngine.Vector3 formationPosition = default, bool updateAnimState = true)
    {
      bool useTheoreticalPosition = formationPosition != default(UnityEngine.Vector3);
      // Reorders Formation.Dummies in place, so a dummy index taken before this call may name a
      // different dummy afterwards.
      Cyrotor.AllocFreeSorter.Sort<Cyrotor.Mercury.Data.PresentationUnitFormationDummy>(Formation.Dummies, Formation.DummyCount, new Cyrotor.AllocFreeSorter.Compare<Cyrotor.Mercury.Data.PresentationUnitFormationDummy>(CompareDummiesByPriority));
      System.Collections.Generic.List<PresentationPawn> availablePawns = new System.Collections.Generic.List<PresentationPawn>(Pawns);
      int dummyCount = Formation.DummyCount;
      for (int index = 0; availablePawns.Count > 0 && index < dummyCount; index++)
      {
        Cyrotor.Mercury.Data.PresentationUnitFormationDummy dummy = Formation.Dummies[index];
        PresentationPawn nearestPawn = PawnHelper.GetNearestPawnTo(useTheoreticalPosition ? dummy.GetTheoreticalPosition(formationPosition, FormationAngle, true) : dummy.Transform.position, availablePawns, -1);
        nearestPawn.SetDummy(dummy, updateAnimState);
        availablePawns.Remove(nearestPawn);
      }
    }

    /// <summary>
    /// Pawns go front first and from the middle outwards, and each takes the nearest dummy still
    /// free. Positions and dummies are removed at the same index so the two lists stay aligned.
    /// </summary>
    public void BindPawnsToNearestDummies(UnityEngine.Vector3 formationPosition = default, bool updateAnimState = true)
    {
      bool useTheoreticalPosition = formationPosition != default(UnityEngine.Vector3);
      int dummyCount = Formation.DummyCount;
      System.Collections.Generic.List<UnityEngine.Vector3> dummyPositions = new System.Collections.Generic.List<UnityEngine.Vector3>(dummyCount);
      for (int index = 0; index < dummyCount; index++)
      {
        Cyrotor.Mercury.Data.PresentationUnitFormationDummy dummy = Formation.Dummies[index];
        UnityEngine.Vector3 dummyPosition = useTheoreticalPosition ? dummy.GetTheoreticalPosition(formationPosition, FormationAngle, true) : dummy.Transform.position;
        dummyPositions.Add(dummyPosition);
      }

      Cyrotor.AllocFreeSorter.Sort<PresentationPawn>(Pawns, ComparePawnsByGridPositionDelegate);
      System.Collections.Generic.List<Cyrotor.Mercury.Data.PresentationUnitFormationDummy> availableDummies = new System.Collections.Generic.List<Cyrotor.Mercury.Data.PresentationUnitFormationDummy>(Formation.DummyCount);
      for (int index = 0; index < Formation.DummyCount; index++)
      {
        availableDummies.Add(Formation.Dummies[index]);
      }

      int pawnCount = Pawns.Count;
      for (int index = 0; index < pawnCount && availableDummies.Count > 0; index++)
      {
        PresentationPawn pawn = Pawns[index];
        int nearestIndex = PawnHelper.GetNearestPositionIndexTo(pawn.Transform.position, dummyPositions);
        Cyrotor.Mercury.Data.PresentationUnitFormationDummy nearestDummy = availableDummies[nearestIndex];
        pawn.SetDummy(nearestDummy, updateAnimState);
        availableDummies.RemoveAt(nearestIndex);
        dummyPositions.RemoveAt(nearestIndex);
      }
    }

    /// <summary>
    /// Skipped while broken, for a pawn in a ranged fight, or for an attacker. A dead pawn is
    /// queued until its death animation runs, and only the first queued entry triggers an immediate
    /// attempt. A living pawn's slot is refilled now.
    /// </summary>
    public void DoReplacePawnInFormation(Cyrotor.Mercury.Presentation.PresentationPawn pawnRemoved, bool movePawn, Cyrotor.Mercury.Presentation.UnitActionComplete uponCompletion = null)
    {
      if (IsFormationBroken || pawnRemoved.CurrentFightSequence == FightType.Ranged || pawnRemoved.ChoreographyRole == ChoreographyRoleType.Attacker)
      {
        return;
      }

      PawnToReplaceData data = new PawnToReplaceData(pawnRemoved, movePawn, uponCompletion);
      if (pawnRemoved.IsDead)
      {
        pawnsToReplace.Add(data);
        if (pawnsToReplace.Count == 1)
        {
          UpdatePawnsToReplace();
        }
      }
      else
      {
        OnPawnReadyToBeReplaced(ref data);
      }
    }

    /// <summary>
    /// Handles the queue strictly in order. The first pawn whose sub-pawns have not reached the
    /// death state stops processing until a later frame.
    /// </summary>
    private void UpdatePawnsToReplace()
    {
      while (pawnsToReplace.Count > 0)
      {
        PawnToReplaceData data = pawnsToReplace[0];
        if (!PresentationPawn.DoesAnySubPawnHaveStateID(data.PawnRemoved.SubPawns, Cyrotor.Mercury.AnimationVariableNames.TagDeath, TagMatchType.CurrentState, Cyrotor.Mercury.Data.World.PawnAnimationCapability.None, true, -1))
        {
          break;
        }

        OnPawnReadyToBeReplaced(ref data);
        pawnsToReplace.RemoveAt(0);
      }
    }

    /// <summary>
    /// Refills the removed pawn's slot. When the unit is the defender of an ongoing fight, attacker
    /// pawns count as obstacles and any replacement joins the defender's available pawns. If no
    /// replacement is found, the formation breaks when no defender pawn is left or the lost pawn
    /// held a front slot. The completion runs in every case.
    /// </summary>
    private void OnPawnReadyToBeReplaced(ref Cyrotor.Mercury.Presentation.PresentationUnit.PawnToReplaceData data)
    {
      PresentationPawn pawnRemoved = data.PawnRemoved;
      Cyrotor.Mercury.Data.PresentationUnitFormationDummy newDummy = data.NewDummy;
      bool movePawn = data.MovePawn;
      if (pawnRemoved.PresentationUnit.ShouldUseFormationBehaviour(false))
      {
        PresentationBattle battle = PresentationBattle.GetBattleOfPresentationUnit(pawnRemoved.PresentationUnit);
        System.Collections.Generic.List<PresentationPawn> defenderAvailablePawns = null;
        System.Collections.Generic.List<PresentationPawn> obstaclePawns = null;
        int column = newDummy.ColumnIndex;
        int row = newDummy.RowIndex;
        if (battle != null && pawnRemoved.IsDead)
        {
          PresentationUnitsFightData fightData = (pawnRemoved.PresentationUnit.PresentationEntityHolder as PresentationBattleUnit)?.FightData;
          if (fightData != null && fightData.DefenderBattleUnit.PresentationUnit == pawnRemoved.PresentationUnit)
          {
            defenderAvailablePawns = fightData.DefenderAvailablePawns;
            obstaclePawns = fightData.AttackerBattleUnit?.PresentationUnit?.Pawns;
          }
        }

        DoFillDummyInFormation(newDummy, pawnRemoved.FormationAnimationInfo.GetPriority(), movePawn, null, obstaclePawns, 0.5f);
        PresentationPawn replacementPawn = PawnsGrid[row][column];
        if (replacementPawn != null)
        {
          if (defenderAvailablePawns != null && !defenderAvailablePawns.Contains(replacementPawn))
          {
            defenderAvailablePawns.Add(replacementPawn);
          }
        }
        else if (!PresentationUnitDefinition.FormationBehaviour.IsUnbreakable)
        {
          if (defenderAvailablePawns != null && defenderAvailablePawns.Count == 0)
          {
            BreakFormation();
          }
          else if (pawnRemoved.FormationAnimationInfo.GetPriority() == HighestDummyPriority)
          {
            BreakFormation();
          }
          else
          {
            Cyrotor.Diagnostics.LogWarning("[PresentationChoreography] OnPawnReadyToBeReplaced do not find valid Pawn and BreakFormation has not been called...");
          }
        }
      }

      data.UponCompletion?.Invoke(this);
    }

    /// <summary>
    /// Ignores completions after a cancel has zeroed the counter. The last pawn to arrive triggers
    /// the stored completion.
    /// </summary>
    private void OnFlipPawnsGrid_PawnCompleted(Cyrotor.Mercury.Presentation.PresentationPawn pawn)
    {
      if (flipPawnsGrid_CompletionCount <= 0)
      {
        return;
      }

      flipPawnsGrid_CompletionCount--;
      if (flipPawnsGrid_CompletionCount == 0)
      {
        flipPawnsGrid_UponCompletion?.Invoke(this);
      }
    }

    /// <summary>
    /// Acts only when health moves into another band. It stops the old event and starts the new one
    /// on each sub-pawn that accepts them. Aerial units and released units are skipped, and the
    /// saved ratio changes only with the band.
    /// </summary>
    private void UpdateDamagedFreeEvents()
    {
      if (IsAerial)
      {
        return;
      }

      if (PresentationEntityHolder == null)
      {
        return;
      }

      float healthRatio = PresentationEntityHolder.GetHealthRatio();
      int previousEventHash = GetDamagedFreeEventNameHashFromHealthRatio(previousHealthRatio);
      int currentEventHash = GetDamagedFreeEventNameHashFromHealthRatio(healthRatio);
      if (previousEventHash == currentEventHash)
      {
        return;
      }

      int pawnCount = Pawns.Count;
      for (int pawnIndex = 0; pawnIndex < pawnCount; pawnIndex++)
      {
        PresentationPawn pawn = Pawns[pawnIndex];
        if (pawn == null || !pawn.IsLoaded || pawn.IsDead)
        {
          continue;
        }

        int subPawnCount = pawn.SubPawnCount;
        for (int subPawnIndex = 0; subPawnIndex < subPawnCount; subPawnIndex++)
        {
          PresentationSubPawn subPawn = pawn.SubPawns[subPawnIndex];
          if (subPawn.AcceptsFreeEventHash(previousEventHash))
          {
            subPawn.StopFreeEvent(previousEventHash);
          }

          if (subPawn.AcceptsFreeEventHash(currentEventHash))
          {
            subPawn.StartFreeEvent(currentEventHash);
          }
        }
      }

      previousHealthRatio = healthRatio;
    }

    /// <summary>
    /// Maps a ratio to a band: above 0 and under 0.25 is heavily damaged, 0.25 up to 0.5 is
    /// damaged, and anything else, including 0, gives -1. For example, 0.1 gives the heavy event,
    /// 0.3 the damaged one and 0.6 none.
    /// </summary>
    private int GetDamagedFreeEventNameHashFromHealthRatio(float healthRatio)
    {
      if (healthRatio > 0f && healthRatio < 0.25f)
      {
        return HeavilyDamagedFreeEventNameHash;
      }

      if (healthRatio >= 0.25f && healthRatio < 0.5f)
      {
        return DamagedFreeEventNameHash;
      }

      return -1;
    }

    /// <summary>
    /// Fills a slot by a chain of moves. The nearest pawn ranked behind the slot moves in, its old
    /// slot becomes the next to fill with that slot's priority, and the chain ends when no
    /// candidate remains. Each pawn is used at most once. A dead pawn chosen does not open its old
    /// slot.
    /// </summary>
    public void DoFillDummyInFormation(Cyrotor.Mercury.Data.PresentationUnitFormationDummy emptyDummy, int priority, bool movePawn, System.Collections.Generic.List<Cyrotor.Mercury.Presentation.PresentationPawn> forbiddenPawns = null, System.Collections.Generic.List<Cyrotor.Mercury.Presentation.PresentationPawn> obstaclePawns = null, float distanceEpsilon = 0.5f)
    {
      Cyrotor.Mercury.Data.PresentationUnitFormationDummy initialDummy = emptyDummy;
      int remainingCount = Pawns.Count;
      System.Collections.Generic.List<PresentationPawn> remainingPawns = new System.Collections.Generic.List<PresentationPawn>(Pawns);
      System.Collections.Generic.List<PresentationPawn> candidatePawns = new System.Collections.Generic.List<PresentationPawn>(remainingCount);
      while (true)
      {
        candidatePawns.Clear();
        for (int index = 0; index < remainingCount; index++)
        {
          PresentationPawn pawn = remainingPawns[index];
          // When pawns must walk, only those able to replace another pawn qualify. Forbidden pawns
          // are always excluded.
          if ((!movePawn || pawn.CanReplaceAnotherPawn()) && (forbiddenPawns == null || !forbiddenPawns.Contains(pawn)))
          {
            candidatePawns.Add(pawn);
          }
        }

        PresentationPawn replacementPawn = GetReplacementPawnForDummy(emptyDummy, candidatePawns, priority, !movePawn, obstaclePawns);
        // For the first slot only, a search blocked by obstacles is retried with obstacles
        // ignored.
        if (replacementPawn == null && emptyDummy == initialDummy && obstaclePawns != null)
        {
          replacementPawn = GetReplacementPawnForDummy(emptyDummy, candidatePawns, priority, !movePawn, null);
        }

        if (replacementPawn == null)
        {
          break;
        }

        Cyrotor.Mercury.Data.PresentationUnitFormationDummy previousDummy = replacementPawn.Dummy;
        int previousPriority = replacementPawn.FormationAnimationInfo.GetPriority();
        replacementPawn.SetDummy(emptyDummy, false);
        // Only a pawn farther than distanceEpsilon from its new dummy stops its attack idle and
        // strafes there.
        if (movePawn && UnityEngine.Vector3.Distance(replacementPawn.Transform.position, replacementPawn.Dummy.Transform.position) > distanceEpsilon)
        {
          replacementPawn.AttackFSM.StopAttackIdle();
          PresentationPawn.MoveTowardDummy moveTowardDummy = new PresentationPawn.MoveTowardDummy(false, int.MaxValue, null, Cyrotor.Mercury.Data.World.UnitMovementType.Strafe, true, true, 5f);
          replacementPawn.DoMoveTowardDummy(ref moveTowardDummy, null);
        }

        if (!replacementPawn.IsDead)
        {
          emptyDummy = previousDummy;
          priority = previousPriority;
        }

        remainingPawns.Remove(replacementPawn);
        remainingCount--;
      }
    }

    /// <summary>
    /// Picks the nearest pawn by squared distance whose priority is worse than minPriority, or
    /// equal but in a row behind the slot. A candidate that would beat the current best is dropped
    /// if a ray from it to the dummy hits the sphere collider of a living obstacle pawn.
    /// </summary>
    public Cyrotor.Mercury.Presentation.PresentationPawn GetReplacementPawnForDummy(Cyrotor.Mercury.Data.PresentationUnitFormationDummy dummy, System.Collections.Generic.List<Cyrotor.Mercury.Presentation.PresentationPawn> availablePawns, int minPriority, bool isSilent, System.Collections.Generic.List<Cyrotor.Mercury.Presentation.PresentationPawn> obstaclePawns = null)
    {
      int dummyRow = dummy.RowIndex;
      UnityEngine.Vector3 dummyPosition = dummy.Transform.position;
      PresentationPawn bestPawn = null;
      float bestSqrDistance = 0f;
      int count = availablePawns.Count;
      for (int index = 0; index < count; index++)
      {
        PresentationPawn candidate = availablePawns[index];
        int candidatePriority = candidate.FormationAnimationInfo.GetPriority();
        if (candidatePriority > minPriority || (candidatePriority == minPriority && candidate.FormationRow > dummyRow))
        {
          UnityEngine.Vector3 candidatePosition = candidate.Transform.position;
          float sqrDistance = (candidatePosition - dummyPosition).sqrMagnitude;
          if (sqrDistance < bestSqrDistance || bestPawn == null)
          {
            if (obstaclePawns != null)
            {
              int obstacleCount = obstaclePawns.Count;
              for (int obstacleIndex = 0; obstacleIndex < obstacleCount; obstacleIndex++)
              {
                PresentationPawn obstacle = obstaclePawns[obstacleIndex];
                if (!obstacle.IsDead && obstacle.SphereCollider != null)
                {
                  UnityEngine.Vector3 toDummy = dummyPosition - candidatePosition;
                  UnityEngine.Ray ray = new UnityEngine.Ray(candidatePosition, toDummy);
                  UnityEngine.RaycastHit hit;
                  if (obstacle.SphereCollider.Raycast(ray, out hit, toDummy.magnitude))
                  {
                    candidate = null;
                    break;
                  }
                }
              }
            }

            if (candidate != null)
            {
              bestPawn = candidate;
              bestSqrDistance = sqrDistance;
            }
          }
        }
      }

      if (bestPawn == null && !isSilent)
      {
        Cyrotor.Diagnostics.LogWarning("[PresentationChoreography] GetReplacementPawnForDummy failed to find a valid Pawn.");
      }

      return bestPawn;
    }

    /// <summary>
    /// Number of slots in row 0.
    /// </summary>
    public int GetFrontRowWidth()
    {
      return PawnsGrid[0].Length;
    }

    /// <summary>
    /// Each axis gets a random magnitude from DummyOffsetPosition with a random sign. A single pawn
    /// gets no offset unless ignorePawnsCount is set.
    /// </summary>
    public UnityEngine.Vector2 GetRandomDummyOffset(bool ignorePawnsCount = false)
    {
      if (Pawns.Count > 1 || ignorePawnsCount)
      {
        float offsetX = Cyrotor.Mercury.RandomExtension.NextFloat(Random, PresentationUnitDefinition.CoordinationValues.DummyOffsetPosition) * Cyrotor.Mercury.RandomExtension.NextSign(Random);
        float offsetY = Cyrotor.Mercury.RandomExtension.NextFloat(Random, PresentationUnitDefinition.CoordinationValues.DummyOffsetPosition) * Cyrotor.Mercury.RandomExtension.NextSign(Random);
        return new UnityEngine.Vector2(offsetX, offsetY);
      }

      return UnityEngine.Vector2.zero;
    }

    /// <summary>
    /// Random turn from DummyOffsetAngle with a random sign. It is 0 for a single pawn unless
    /// ignorePawnsCount is set.
    /// </summary>
    public float GetRandomDummyAngleOffset(bool ignorePawnsCount = false)
    {
      if (Pawns.Count > 1 || ignorePawnsCount)
      {
        return Cyrotor.Mercury.RandomExtension.NextFloat(Random, PresentationUnitDefinition.CoordinationValues.DummyOffsetAngle) * Cyrotor.Mercury.RandomExtension.NextSign(Random);
      }

      return 0f;
    }

    /// <summary>
    /// Pawn in the same column one row back. Returns null when the pawn is in the last row.
    /// </summary>
    public Cyrotor.Mercury.Presentation.PresentationPawn GetNewPawnInColumn(Cyrotor.Mercury.Presentation.PresentationPawn pawn)
    {
      if (PawnsGrid.Length <= pawn.FormationRow + 1)
      {
        return null;
      }

      return PawnsGrid[pawn.FormationRow + 1][pawn.FormationColumn];
    }

    /// <summary>
    /// Pawn counts follow ceil(DummyCount × ratio). For example, 12 dummies going from 0.5 to 0.3
    /// gives 6 - ceil(3.6) = 6 - 4 = 2. A negative count or one above the live pawn count becomes
    /// 0, logged unless the debug flag is set.
    /// </summary>
    public int GetPawnsCountToKill(Cyrotor.FixedPoint healthRatioBefore, Cyrotor.FixedPoint healthRatioAfter)
    {
      Cyrotor.FixedPoint clampedBefore = Cyrotor.FixedPoint.Clamp(healthRatioBefore, Cyrotor.FixedPoint.Zero, Cyrotor.FixedPoint.One);
      Cyrotor.FixedPoint clampedAfter = Cyrotor.FixedPoint.Clamp(healthRatioAfter, Cyrotor.FixedPoint.Zero, Cyrotor.FixedPoint.One);
      Cyrotor.FixedPoint dummiesBefore = Formation.DummyCount * clampedBefore;
      Cyrotor.FixedPoint dummiesAfter = Formation.DummyCount * clampedAfter;
      int pawnsBefore = (int)Cyrotor.FixedPoint.Ceiling(dummiesBefore);
      int pawnsAfter = (int)Cyrotor.FixedPoint.Ceiling(dummiesAfter);
      int pawnsToKill = pawnsBefore - pawnsAfter;
      if (pawnsToKill < 0 || pawnsToKill > Pawns.Count)
      {
        if (!Cyrotor.Mercury.BattleDebug.UseHealthRatio)
        {
          Cyrotor.Diagnostics.LogError(string.Format("Cannot kill '{0}' pawns of '{1}' as it has only '{2}' ({3}({4})=>{5}({6}))", new object[] { pawnsToKill, this, Pawns.Count, pawnsBefore, healthRatioBefore, pawnsAfter, healthRatioAfter }));
        }

        pawnsToKill = 0;
      }

      return pawnsToKill;
    }

    /// <summary>
    /// Sets the angle and the holder's local yaw together.
    /// </summary>
    public void SetFormationAngle(int absoluteAngle)
    {
      FormationAngle = absoluteAngle;
      PresentationEntityHolder.Transform.localEulerAngles = UnityEngine.Vector3.up * absoluteAngle;
    }

    /// <summary>
    /// Turns the formation to an absolute angle and rebinds dummies to the nearest pawns. Returns
    /// false with an immediate completion if nothing changes. Dummy modes walk pawns and complete
    /// when all arrive. Teleport and the direction modes complete at once.
    /// </summary>
    public bool FlipPawnsGrid(int absoluteAngle, Cyrotor.Mercury.WorldPosition lookAtTile, Cyrotor.Mercury.Presentation.FormationMoveBehaviour moveBehaviour, bool updateAnimState = true, bool useDelay = true, Cyrotor.Mercury.Presentation.UnitActionComplete uponCompletion = null, float epsilon = 5f, bool useDummyAngle = true)
    {
      if (UnityEngine.Mathf.DeltaAngle(absoluteAngle, FormationAngle) == 0f && FormationOrientationIndex == 0)
      {
        uponCompletion?.Invoke(this);
        return false;
      }

      if (moveBehaviour == FormationMoveBehaviour.MoveToDummyFormation && !IsFormation(false))
      {
        moveBehaviour = FormationMoveBehaviour.NewOrientation;
      }

      // In NewOrientation mode, the turn is snapped to sixths, rounding up past 30 degrees and
      // capped at 5. For example, -100 becomes 260, 260 / 60 gives 4 with remainder 20, so the
      // index is 4; 100 gives 1 with remainder 40, so the index is 2.
      int orientationIndex = 0;
      int deltaAngle = (int)UnityEngine.Mathf.DeltaAngle(PresentationEntityHolder.Transform.eulerAngles.y, absoluteAngle);
      if (moveBehaviour == FormationMoveBehaviour.NewOrientation)
      {
        int positiveDeltaAngle = deltaAngle >= 0 ? deltaAngle : 360 + deltaAngle;
        orientationIndex = (int)(positiveDeltaAngle / 60f);
        if (positiveDeltaAngle % 60 > 30 && orientationIndex < 5)
        {
          orientationIndex++;
        }
      }

      // Only orientation 0 turns the holder. Other indexes keep its yaw and express the turn
      // through the rotated dummy grid.
      if (orientationIndex == 0)
      {
        PresentationEntityHolder.Transform.eulerAngles = UnityEngine.Vector3.up * absoluteAngle;
      }

      FormationAngle = absoluteAngle;
      OnFormationOrientationChanged(orientationIndex, updateAnimState, null);
      BindDummiesToNearestPawns(default(UnityEngine.Vector3), updateAnimState);
      int pawnCount = Pawns.Count;
      bool completeImmediately = true;
      if (moveBehaviour == FormationMoveBehaviour.MoveToDummy || moveBehaviour == FormationMoveBehaviour.MoveToDummyFormation)
      {
        flipPawnsGrid_CompletionCount = pawnCount;
        flipPawnsGrid_UponCompletion = uponCompletion;
        completeImmediately = false;
        for (int index = 0; index < pawnCount; index++)
        {
          PresentationPawn.MoveTowardDummy moveTowardDummy = new PresentationPawn.MoveTowardDummy(useDelay, int.MaxValue, null, Cyrotor.Mercury.Data.World.UnitMovementType.Strafe, false, useDummyAngle, epsilon);
          Pawns[index].DoMoveTowardDummy(ref moveTowardDummy, OnFlipPawnsGrid_PawnCompleted);
        }
      }
      else if (moveBehaviour == FormationMoveBehaviour.Teleport)
      {
        // Pawns are teleported unless there is one pawn or all share a row. Pawns left in place
        // are set to the new yaw, as are all pawns while the unit is moving.
        bool rotatePawns = MovementType != Cyrotor.Mercury.Data.World.UnitMovementType.Idle;
        bool allInSameRow = false;
        for (int index = 1; index < pawnCount; index++)
        {
          allInSameRow = Pawns[index].FormationRow == Pawns[index - 1].FormationRow;
          if (!allInSameRow)
          {
            break;
          }
        }

        for (int index = pawnCount - 1; index >= 0; index--)
        {
          bool teleportPawn = pawnCount > 1 && !allInSameRow;
          if (teleportPawn)
          {
            Pawns[index].TeleportToDummy();
          }

          if (rotatePawns || !teleportPawn)
          {
            Pawns[index].Transform.eulerAngles = UnityEngine.Vector3.up * absoluteAngle;
          }
        }
      }

      if (completeImmediately)
      {
        uponCompletion?.Invoke(this);
      }

      return true;
    }

    /// <summary>
    /// Angle from the unit's tile to nextTile. int.MaxValue means no angle could be found, and the
    /// call returns false without flipping.
    /// </summary>
    public bool FlipPawnsGrid(Cyrotor.Mercury.WorldPosition nextTile, Cyrotor.Mercury.Presentation.FormationMoveBehaviour moveType = Cyrotor.Mercury.Presentation.FormationMoveBehaviour.MoveToDummyFormation, bool updateAnimState = true, bool useDelay = true, Cyrotor.Mercury.Presentation.UnitActionComplete uponCompletion = null, float epsilon = 5f)
    {
      int angle = WorldPosition.GetHexagonAngleToPosition(nextTile);
      return angle != int.MaxValue && FlipPawnsGrid(angle, nextTile, moveType, updateAnimState, useDelay, uponCompletion, epsilon, true);
    }

    public bool FlipPawnsGrid(int absoluteAngle, Cyrotor.Mercury.Presentation.FormationMoveBehaviour moveType = Cyrotor.Mercury.Presentation.FormationMoveBehaviour.MoveToDummyFormation, bool updateAnimState = true, bool useDelay = true, Cyrotor.Mercury.Presentation.UnitActionComplete uponCompletion = null, float epsilon = 5f)
    {
      return FlipPawnsGrid(absoluteAngle, Cyrotor.Mercury.WorldPosition.Invalid, moveType, updateAnimState, useDelay, uponCompletion, epsilon, true);
    }

    public Cyrotor.Mercury.Presentation.PresentationUnit PrepareUnitToFacePostAttack()
    {
      return PrepareUnitToFacePostAttack(WorldPosition);
    }

    /// <summary>
    /// Clears facing targets and turns toward an adjacent enemy, or to DeltaAngle(180,
    /// FormationAngle) when there is none or rotation is avoided. For example, FormationAngle 240
    /// gives 60. Pawns keep their places and gaps are filled without moving them. Returns the
    /// enemy, or the unit itself when none was found.
    /// </summary>
    public Cyrotor.Mercury.Presentation.PresentationUnit PrepareUnitToFacePostAttack(Cyrotor.Mercury.WorldPosition worldPosition)
    {
      PositionToFace = Cyrotor.Mercury.WorldPosition.Invalid;
      EnemyToFace = null;
      int defaultAngle = (int)UnityEngine.Mathf.DeltaAngle(180f, FormationAngle);
      PresentationUnit enemy = null;
      if (!IsAvoidUnitFacingStaticRotation())
      {
        enemy = GetEnemyToFace(null, worldPosition, true, null, int.MaxValue);
      }

      int angle;
      if (enemy != null)
      {
        angle = worldPosition.GetHexagonAngleToNeighbour(enemy.WorldPosition);
      }
      else
      {
        angle = defaultAngle;
        enemy = this;
      }

      FlipPawnsGrid(angle, FormationMoveBehaviour.NewDirection, false, true, null, 5f);
      DoBalanceFormation(false, false);
      return enemy;
    }

    /// <summary>
    /// Turns toward the paired tile and rebalances without moving pawns.
    /// </summary>
    public void CorrectDirectionOnPairing(Cyrotor.Mercury.WorldPosition from, Cyrotor.Mercury.WorldPosition target)
    {
      int angle = from.GetHexagonAngleToNeighbour(target);
      FlipPawnsGrid(angle, FormationMoveBehaviour.NewDirection, false, true, null, 5f);
      DoBalanceFormation(false, false);
    }

    public void StopAllPawnsMovement(bool stopCoroutine = false)
    {
      if (Pawns == null)
      {
        return;
      }

      for (int index = 0; index < Pawns.Count; index++)
      {
        PresentationPawn pawn = Pawns[index];
        if (pawn != null)
        {
          pawn.StopMovement();
        }
      }
    }

    /// <summary>
    /// An explicit choreography override wins. Otherwise any pawn whose definition is mounted,
    /// mounted with crew or chariot makes the unit cavalry.
    /// </summary>
    public bool IsCavalryUnit()
    {
      if (PresentationUnitDefinition != null && PresentationUnitDefinition.ChoreographyOverride != Cyrotor.Mercury.Data.PresentationUnitChoreographyType.None)
      {
        return PresentationUnitDefinition.ChoreographyOverride == Cyrotor.Mercury.Data.PresentationUnitChoreographyType.Cavalry;
      }

      if (Pawns != null)
      {
        for (int index = Pawns.Count - 1; index >= 0; index--)
        {
          PresentationPawn pawn = Pawns[index];
          if (pawn != null)
          {
            Cyrotor.Mercury.Data.World.PresentationPawnDefinition.SubPawnCompositionType composition = pawn.Definition.SubPawnComposition;
            if (composition == Cyrotor.Mercury.Data.World.PresentationPawnDefinition.SubPawnCompositionType.Mounted || composition == Cyrotor.Mercury.Data.World.PresentationPawnDefinition.SubPawnCompositionType.MountedWithCrew || composition == Cyrotor.Mercury.Data.World.PresentationPawnDefinition.SubPawnCompositionType.Chariot)
            {
              return true;
            }
          }
        }
      }

      return false;
    }

    /// <summary>
    /// False for a null list. True only if every non-null pawn can change its path, which includes
    /// an empty list.
    /// </summary>
    public bool CanModifyPawnsPath()
    {
      if (Pawns != null)
      {
        int count = Pawns.Count;
        for (int index = 0; index < count; index++)
        {
          PresentationPawn pawn = Pawns[index];
          if (pawn != null && !pawn.CanModifyPath())
          {
            return false;
          }
        }

        return true;
      }

      return false;
    }

    /// <summary>
    /// Looks along the pawn's row and column for occupied slots. Up means toward row 0. With
    /// adjacentNeighboursOnly, only the next cell in each direction is checked. The vertical
    /// searches stop at a row too short to hold the column.
    /// </summary>
    public DirectionFlag GetPawnNeighbourDirections(Cyrotor.Mercury.Presentation.PresentationPawn pawn, bool adjacentNeighboursOnly)
    {
      DirectionFlag directions = DirectionFlag.None;
      int row = pawn.FormationRow;
      int column = pawn.FormationColumn;
      PresentationPawn[][] pawnsGrid = pawn.PresentationUnit.PawnsGrid;
      for (int index = column - 1; index >= 0; index--)
      {
        if (pawnsGrid[row][index] != null)
        {
          directions |= DirectionFlag.Left;
          break;
        }

        if (adjacentNeighboursOnly)
        {
          break;
        }
      }

      for (int index = column + 1; index < pawnsGrid[row].Length; index++)
      {
        if (pawnsGrid[row][index] != null)
        {
          directions |= DirectionFlag.Right;
          break;
        }

        if (adjacentNeighboursOnly)
        {
          break;
        }
      }

      for (int index = row - 1; index >= 0 && pawnsGrid[index].Length > column; index--)
      {
        if (pawnsGrid[index][column] != null)
        {
          directions |= DirectionFlag.Up;
          break;
        }

        if (adjacentNeighboursOnly)
        {
          break;
        }
      }

      for (int index = row + 1; index < pawnsGrid.Length && pawnsGrid[index].Length > column; index++)
      {
        if (pawnsGrid[index][column] != null)
        {
          directions |= DirectionFlag.Down;
          break;
        }

        if (adjacentNeighboursOnly)
        {
          break;
        }
      }

      return directions;
    }

    public void DoBalanceFormation(bool movePawns, bool turnPawns)
    {
      DoBalanceFormationRecursive(movePawns, turnPawns);
    }

    public event System.Action<Cyrotor.Mercury.Presentation.PresentationUnit> OnFormationBroken;

    /// <summary>
    /// Rebuilds all pawns. A land unit at sea uses its naval transport's definition; naval units
    /// and land units ashore use their own. Without a definition it logs and leaves the unit
    /// unloaded.
    /// </summary>
    public void UpdatePawns(bool useSeaPawn)
    {
      IsLoaded = false;
      ReleasePawns();
      PresentationUnitDefinition = null;
      if (UnitDefinition == null)
      {
        return;
      }

      bool isNavalUnit = UnitDefinition is Cyrotor.Mercury.Data.Simulation.NavalUnitDefinition;
      if (useSeaPawn && NavalTransportDefinition == null && !isNavalUnit)
      {
        Cyrotor.Diagnostics.LogError(string.Format("Invalid null naval transport for Unit {0}, Empire={1}, HolderGuid={2}, Position={3}.", new object[] { UnitDefinition.Name, EmpireIndex, PresentationEntityHolder.SimulationEntityGuid, WorldPosition }));
      }

      if (!useSeaPawn || isNavalUnit)
      {
        PresentationUnitDefinition = UnitDefinition.PresentationUnitDefinition;
      }
      else
      {
        PresentationUnitDefinition = NavalTransportDefinition != null ? NavalTransportDefinition.PresentationUnitDefinition : null;
      }

      if (PresentationUnitDefinition == null)
      {
        Cyrotor.Diagnostics.LogError(string.Format("Failed to find a PresentationUnitDefinition for unit '{0}' and visual affinity '{1}', and no fallback has been found either.", UnitDefinition.Name, VisualAffinityName));
        return;
      }

      IsNaval = useSeaPawn;
      IsAerial = UnitDefinition is Cyrotor.Mercury.Data.Simulation.AirUnitDefinition;
      InstantiatePawns();
    }

    public void SetUnitDefinition(Cyrotor.StaticString name)
    {
      UnitDefinition = Presentation.PresentationEntityFactoryController.UnitDefinitionDatabase.GetValue(name) as Cyrotor.Mercury.Data.Simulation.UnitDefinition;
    }

    public void SetNavalTransportDefinition(Cyrotor.StaticString name)
    {
      if (Cyrotor.StaticString.IsNullOrEmpty(name))
      {
        NavalTransportDefinition = null;
        return;
      }

      NavalTransportDefinition = Presentation.PresentationEntityFactoryController.UnitDefinitionDatabase.GetValue(name) as Cyrotor.Mercury.Data.Simulation.NavalTransportDefinition;
    }

    /// <summary>
    /// Does nothing when the status is unchanged. Otherwise it pushes the status to pawns and
    /// audio, then raises VisibilityChanged.
    /// </summary>
    public void SetVisualStatus(Cyrotor.Mercury.Presentation.PresentationVisualStatus visualStatus)
    {
      if (this.visualStatus == visualStatus)
      {
        return;
      }

      if (visualStatus == PresentationVisualStatus.Hidden)
      {
        Cyrotor.Diagnostics.Log(string.Format("[Preview] Set PresentationUnit {0} #{1} visual status as Hidden (previous visual status: {2})", VisualAffinityName, GUID, this.visualStatus));
      }

      this.visualStatus = visualStatus;
      int count = Pawns.Count;
      for (int index = 0; index < count; index++)
      {
        Pawns[index].SetVisualStatus(visualStatus, false);
      }

      PresentationEntityHolder.UpdateAudioAccordingToVisualStatus(visualStatus);
      VisibilityChanged?.Invoke(visualStatus);
    }

    /// <summary>
    /// Like SetVisualStatus but with no equality check, so everything is re-applied even if the
    /// status is the same.
    /// </summary>
    public void ForceVisualStatus(Cyrotor.Mercury.Presentation.PresentationVisualStatus visualStatus)
    {
      this.visualStatus = visualStatus;
      if (visualStatus == PresentationVisualStatus.Hidden)
      {
        Cyrotor.Diagnostics.Log(string.Format("[Preview] Force PresentationUnit {0} #{1} visual status as Hidden", VisualAffinityName, GUID));
      }

      int count = Pawns.Count;
      for (int index = 0; index < count; index++)
      {
        Pawns[index].ForceVisualStatus(visualStatus);
      }

      PresentationEntityHolder.UpdateAudioAccordingToVisualStatus(visualStatus);
      VisibilityChanged?.Invoke(visualStatus);
    }

    /// <summary>
    /// Starts a move along a path that needs at least two steps from startingIndex. A move still
    /// finalizing is finished first, so its completion runs. The final facing is worked out, then
    /// the move waits until pawns are available and the holder is neither locked nor delayed, and
    /// DoMoveAlongTiles_StartMovement begins.
    /// </summary>
    public void DoMoveAlongTiles(ref Cyrotor.Mercury.Simulation.AStarResults path, int startingIndex, Cyrotor.Mercury.Presentation.UnitActionComplete uponCompletion, int finalFormationAngle = 2147483647, int finalPawnsAngle = 2147483647)
    {
      if (path.StepCount == 0 || startingIndex >= path.StepCount)
      {
        Cyrotor.Diagnostics.LogError("DoMoveAlongTiles Empty path");
        return;
      }

      if (path.StepCount == 1 || startingIndex >= path.StepCount - 1)
      {
        Cyrotor.Diagnostics.LogError(string.Format("A path must have more than one tile in it. Unit = {0} at {1}.", this, WorldPosition));
        return;
      }

      if (MoveAlongTilesState == Cyrotor.Mercury.Presentation.PresentationUnit.MoveAlongPathState.Finalize)
      {
        waitForPawnsMovementCompletion_UponCompletion = null;
        DoMoveAlongTiles_Finish(this);
      }

      MoveAlongTilesState = Cyrotor.Mercury.Presentation.PresentationUnit.MoveAlongPathState.Setup;
      movementDatas = null;
      path.CopyTo(ref CurrentMovementPath, startingIndex);
      SetEnemyFacing();
      // Arrival angle is the direction of the last step. A ranged unit's turn toward the target is
      // capped, using the big-pawn limit for big pawn profiles, unless the pawn definition allows
      // any turn. The override is applied only if it stays within the cap.
      if (PresentationEntityHolder.CanUnitFaceEnemy() && ShouldFaceEnemyAfterMovement())
      {
        int destinationTileIndex = CurrentMovementPath.Steps[CurrentMovementPath.StepCount - 1].TileIndex;
        Cyrotor.Mercury.WorldPosition destination = new Cyrotor.Mercury.WorldPosition(destinationTileIndex);
        int arrivalAngle = Cyrotor.Mercury.WorldPosition.GetAngleFromDirection(Cyrotor.Mercury.WorldPosition.GetDirectionToTileIndex(CurrentMovementPath.Steps[CurrentMovementPath.StepCount - 2].TileIndex, destinationTileIndex));
        if (EnemyToFace == null && !PositionToFace.IsWorldPositionValid())
        {
          IWorldPosition enemy = GetEnemyToFace(this, destination, true, null, arrivalAngle);
          if (enemy != null)
          {
            EnemyToFace = enemy;
            PositionToFace = Cyrotor.Mercury.WorldPosition.Invalid;
          }
        }

        if (EnemyToFace != null || PositionToFace.IsWorldPositionValid())
        {
          Cyrotor.Mercury.WorldPosition targetPosition = EnemyToFace != null ? EnemyToFace.WorldPosition : PositionToFace;
          int maxFacingAngle = int.MaxValue;
          int targetAngle;
          if (PresentationEntityHolder.IsRangedUnit())
          {
            targetAngle = Presentation.PresentationWorldController.GetWorldAngleBetweenPositions(destination, targetPosition);
            Cyrotor.Mercury.Data.World.PresentationPawnDefinition pawnDefinition = Pawns[0].Definition;
            if (!pawnDefinition.ForceAllowUnitFacingStaticRotation)
            {
              if (pawnDefinition.AnimationCapabilityProfile == Cyrotor.Mercury.Data.PawnAnimationCapabilityProfileType.BigPawn || pawnDefinition.AnimationCapabilityProfile == Cyrotor.Mercury.Data.PawnAnimationCapabilityProfileType.BigPawnRanged)
              {
                maxFacingAngle = Presentation.PresentationChoreographyController.MaxBigPawnRangedFacingAngleAfterMovement;
              }
              else
              {
                maxFacingAngle = Presentation.PresentationChoreographyController.MaxRangedFacingAngleAfterMovement;
              }
            }
          }
          else
          {
            targetAngle = destination.GetHexagonAngleToPosition(targetPosition);
          }

          int facingAngle = GetFacingAngle(arrivalAngle, targetAngle);
          if (maxFacingAngle == int.MaxValue || UnityEngine.Mathf.Abs(UnityEngine.Mathf.DeltaAngle(arrivalAngle, facingAngle)) <= maxFacingAngle)
          {
            finalFormationAngle = facingAngle;
            finalPawnsAngle = facingAngle;
          }
        }
      }

      doMoveAlongTiles_UponCompletion = uponCompletion;
      doMoveAlongTiles_FinalFormationAngle = finalFormationAngle;
      doMoveAlongTiles_FinalPawnsAngle = finalPawnsAngle;
      WaitForPawnsAvailabilityMovement_UponCompletion += DoMoveAlongTiles_StartMovement;
      UpdateWaitForPawnsAvailabilityMovement();
    }

    /// <summary>
    /// Snaps living, loaded pawns onto their dummies and drops any path. PathHasChanged lets a
    /// running loop notice that the path is gone.
    /// </summary>
    public void OnTeleportation()
    {
      if (IsLoaded)
      {
        int count = Pawns?.Count ?? 0;
        for (int index = 0; index < count; index++)
        {
          PresentationPawn pawn = Pawns[index];
          if (!pawn.IsDead && pawn.IsLoaded)
          {
            pawn.StopMovement();
            pawn.TeleportToDummy();
          }
        }
      }

      MoveAlongTilesState = Cyrotor.Mercury.Presentation.PresentationUnit.MoveAlongPathState.None;
      MovementType = Cyrotor.Mercury.Data.World.UnitMovementType.Idle;
      CurrentMovementPath.Clear();
      WorkingPathLength = 0f;
      PathHasChanged = true;
    }

    /// <summary>
    /// Replaces the path of a move already running. Segments, speed and pawn paths are rebuilt at
    /// once. The move loop restarts on the new segments through PathHasChanged.
    /// </summary>
    public void ChangeMoveTiles(ref Cyrotor.Mercury.Simulation.AStarResults path, int startingIndex)
    {
      if (path.StepCount == 0 || startingIndex >= path.StepCount)
      {
        Cyrotor.Diagnostics.LogError("ChangeMoveTiles Empty path");
        return;
      }

      System.Collections.Generic.List<UnityEngine.Vector3> points = new System.Collections.Generic.List<UnityEngine.Vector3>();
      movementDatas = null;
      int finalAngle = int.MaxValue;
      CurrentMovementPath.Clear();
      path.CopyTo(ref CurrentMovementPath, startingIndex);
      FillUnityWorldPosition(this, ref CurrentMovementPath, points);
      int stepCount = path.StepCount;
      int destinationTileIndex = path.Steps[stepCount - 1].TileIndex;
      Cyrotor.Mercury.WorldPosition targetPosition = Cyrotor.Mercury.WorldPosition.Invalid;
      // A stored position target wins. Otherwise an enemy next to the destination sets the final
      // angle.
      if (PositionToFace.IsWorldPositionValid())
      {
        targetPosition = PositionToFace;
      }
      else
      {
        IWorldPosition enemy = GetEnemyToFace(this, new Cyrotor.Mercury.WorldPosition(destinationTileIndex), true, null, int.MaxValue);
        if (enemy != null)
        {
          targetPosition = enemy.WorldPosition;
        }
      }

      if (targetPosition.IsWorldPositionValid())
      {
        finalAngle = Cyrotor.Mercury.WorldPosition.GetAngleBetweenTileIndexes(destinationTileIndex, targetPosition.ToTileIndex());
      }

      movementDatas = ComputeMovementDatas(points, finalAngle);
      MovementType = PresentationEntityHolder.GetMovementType(ref CurrentMovementPath);
      movementSpeed = Cyrotor.Mercury.Data.Simulation.UnitDefinitionExtension.GetMovementSpeed(UnitDefinition, MovementType) * speedMultiplier;
      int pawnCount = Pawns.Count;
      for (int index = 0; index < pawnCount; index++)
      {
        Pawns[index].ChangeMoveTiles(movementDatas, finalAngle);
      }

      AveragePawnsSpeedMultiplier();
      PathHasChanged = true;
    }

    /// <summary>
    /// The last path step while moving, else the current tile.
    /// </summary>
    public Cyrotor.Mercury.WorldPosition GetCurrentDestination()
    {
      if (CurrentMovementPath.StepCount > 0)
      {
        return new Cyrotor.Mercury.WorldPosition(CurrentMovementPath.Steps[CurrentMovementPath.StepCount - 1].TileIndex);
      }

      return WorldPosition;
    }

    /// <summary>
    /// The finish step runs the move completion. Every movement-related waiter is then cleared, so
    /// none of them fire later.
    /// </summary>
    public void StopMovement()
    {
      StopAllPawnsMovement(false);
      DoMoveAlongTiles_Finish(this);
      CurrentMovementPath.Clear();
      WorkingPathLength = 0f;
      MoveAlongTilesState = Cyrotor.Mercury.Presentation.PresentationUnit.MoveAlongPathState.None;
      MovementType = Cyrotor.Mercury.Data.World.UnitMovementType.Idle;
      waitForPawnsMovementCompletion_UponCompletion = null;
      waitForPawnsMovement_UponCompletion = null;
      WaitForPawnsAvailabilityRotation_UponCompletion = null;
      WaitForPawnsAvailabilityMovement_UponCompletion = null;
    }

    public Cyrotor.Mercury.Presentation.PresentationUnit GetEnemyToFace(Cyrotor.Mercury.Presentation.PresentationUnit initiator, bool isMovement, Cyrotor.Mercury.Presentation.PresentationUnit enemyToIgnore = null)
    {
      return GetEnemyToFace(initiator, WorldPosition, isMovement, enemyToIgnore, int.MaxValue);
    }

    /// <summary>
    /// Picks a neighbour to face around fromTile. The initiator wins at once if it is adjacent.
    /// Otherwise enemies whose battle turn is not finished are preferred, a later enemy of the same
    /// kind replaces an earlier one, and after a move a ranged unit only takes enemies within its
    /// turn limit. Returns null for static pawns or when facing after movement is off.
    /// </summary>
    public Cyrotor.Mercury.Presentation.PresentationUnit GetEnemyToFace(Cyrotor.Mercury.Presentation.PresentationUnit initiator, Cyrotor.Mercury.WorldPosition fromTile, bool isMovement, Cyrotor.Mercury.Presentation.PresentationUnit enemyToIgnore = null, int angleBeforeFacing = 2147483647)
    {
      if (PresentationEntityHolder == null)
      {
        return null;
      }

      if (isMovement && !ShouldFaceEnemyAfterMovement())
      {
        return null;
      }

      if (Pawns.Count > 0 && Pawns[0].Definition.SubPawnComposition == Cyrotor.Mercury.Data.World.PresentationPawnDefinition.SubPawnCompositionType.Static)
      {
        return null;
      }

      int maxFacingAngle = int.MaxValue;
      if (angleBeforeFacing != int.MaxValue && isMovement && PresentationEntityHolder.IsRangedUnit())
      {
        if (IsAvoidUnitFacingStaticRotation())
        {
          maxFacingAngle = Presentation.PresentationChoreographyController.MaxBigPawnRangedFacingAngleAfterMovement;
        }
        else
        {
          maxFacingAngle = Presentation.PresentationChoreographyController.MaxRangedFacingAngleAfterMovement;
        }
      }

      PresentationUnit bestEnemy = null;
      bool bestEnemyTurnFinished = false;
      System.Collections.Generic.List<PresentationUnit> enemyNeighbours = PresentationEntityHolder.GetEnemyNeighbours(fromTile);
      int count = enemyNeighbours.Count;
      for (int index = 0; index < count; index++)
      {
        PresentationUnit neighbour = enemyNeighbours[index];
        if (neighbour?.Pawns == null || neighbour.Pawns.Count == 0 || neighbour == enemyToIgnore)
        {
          continue;
        }

        PresentationBattleUnit battleUnit = neighbour.PresentationEntityHolder as PresentationBattleUnit;
        bool isTurnFinished = battleUnit != null && battleUnit.BattleUnitInfo.IsTurnFinished;
        if (neighbour == initiator)
        {
          bestEnemy = initiator;
          break;
        }

        // Skips a finished-turn neighbour once an unfinished-turn best exists. A neighbour with an
        // unfinished turn drops a finished-turn best before its own angle test.
        if (!(bestEnemy != null && isTurnFinished) || bestEnemyTurnFinished)
        {
          if (!isTurnFinished && bestEnemyTurnFinished)
          {
            bestEnemy = null;
          }

          Cyrotor.Mercury.WorldPosition neighbourPosition = neighbour.WorldPosition;
          float angle = fromTile.GetHexagonAngleToPosition(neighbourPosition);
          if (maxFacingAngle == int.MaxValue || UnityEngine.Mathf.Abs(UnityEngine.Mathf.DeltaAngle(angleBeforeFacing, angle)) <= maxFacingAngle)
          {
            bestEnemy = neighbour;
            bestEnemyTurnFinished = isTurnFinished;
          }
        }
      }

      return bestEnemy;
    }

    /// <summary>
    /// Strafe or missing data gives 0. Otherwise the base length is scaled by the type's speed
    /// multiplier and doubled for naval units.
    /// </summary>
    public float GetMovementTransitionLength(Cyrotor.Mercury.Data.World.UnitMovementType type)
    {
      if (type == Cyrotor.Mercury.Data.World.UnitMovementType.Strafe || Presentation.PresentationChoreographyController == null || UnitDefinition == null)
      {
        return 0f;
      }

      float transitionLength = Presentation.PresentationChoreographyController.MovementTransitionLength * UnitDefinition.MovementSpeedMultiplierPerType[(int)type];
      if (IsNaval)
      {
        transitionLength *= 2f;
      }

      return transitionLength;
    }

    /// <summary>
    /// Land units always face after moving. Naval ones only do when a facing offset is defined.
    /// </summary>
    public bool ShouldFaceEnemyAfterMovement()
    {
      if (!IsNaval)
      {
        return true;
      }

      return PresentationUnitDefinition.FacingAngleOffset != 0;
    }

    /// <summary>
    /// Stops short of the target by the offset, on the side the turn comes from. For example,
    /// offset 30 from 0: target 60 gives 30, and target -60 gives -30.
    /// </summary>
    public int GetFacingAngle(int from, int to)
    {
      if (PresentationUnitDefinition.FacingAngleOffset != 0)
      {
        float deltaAngle = UnityEngine.Mathf.DeltaAngle(from, to);
        return to - PresentationUnitDefinition.FacingAngleOffset * System.Math.Sign(deltaAngle);
      }

      return to;
    }

    /// <summary>
    /// Turns path steps into world points. On a wrapping world each point's x is shifted by whole
    /// world widths until it lies within two hex widths of the previous point. A discontinuity
    /// after the first step cuts the path there by lowering StepCount on the caller's path.
    /// </summary>
    private static void FillUnityWorldPosition(Cyrotor.Mercury.Presentation.PresentationUnit unit, ref Cyrotor.Mercury.Simulation.AStarResults input, System.Collections.Generic.List<UnityEngine.Vector3> output)
    {
      int stepCount = input.StepCount;
      Cyrotor.Mercury.Interop.WorldSnapshot.Data worldData = Cyrotor.Mercury.Interop.Snapshots.WorldSnapshot.PresentationData;
      if (!worldData.WorldWrap)
      {
        for (int index = 0; index < stepCount; index++)
        {
          output.Add(Presentation.PresentationWorldController.GetWorldPositionInUnityWorld(input.Steps[index].TileIndex, true));
        }

        return;
      }

      float previousX = unit.PresentationEntityHolder.Transform.position.x;
      float worldWidth = worldData.WorldWidth * HexagonWidth;
      for (int index = 0; index < stepCount; index++)
      {
        bool isDiscontinuity = ((int)input.Steps[index].Transition & DiscontinuityTransitionFlag) != 0;
        if (index > 0 && isDiscontinuity)
        {
          input.StepCount = index;
          return;
        }

        UnityEngine.Vector3 position = Presentation.PresentationWorldController.GetWorldPositionInUnityWorld(input.Steps[index].TileIndex, true);
        if (!isDiscontinuity)
        {
          float deltaX = position.x - previousX;
          while (deltaX > DoubleHexagonWidth)
          {
            position.x -= worldWidth;
            deltaX = position.x - previousX;
          }

          while (deltaX < -DoubleHexagonWidth)
          {
            position.x += worldWidth;
            deltaX = position.x - previousX;
          }
        }

        previousX = position.x;
        output.Add(position);
      }
    }

    /// <summary>
    /// Clears facing targets unless attacking after the move. Enemies next to the destination
    /// re-evaluate their facing toward this unit, except those already facing another unit or
    /// position. During move-and-attack the target itself is also left alone.
    /// </summary>
    private void SetEnemyFacing()
    {
      if (!IsMoveAndAttack)
      {
        EnemyToFace = null;
        PositionToFace = Cyrotor.Mercury.WorldPosition.Invalid;
      }

      System.Collections.Generic.List<PresentationUnit> enemyNeighbours = PresentationEntityHolder.GetEnemyNeighbours(new Cyrotor.Mercury.WorldPosition(CurrentMovementPath.Steps[CurrentMovementPath.StepCount - 1].TileIndex));
      int count = enemyNeighbours.Count;
      for (int index = 0; index < count; index++)
      {
        PresentationUnit neighbour = enemyNeighbours[index];
        if (neighbour.EnemyToFace != null && neighbour.EnemyToFace != this)
        {
          continue;
        }

        if (neighbour.PositionToFace.IsWorldPositionValid() && neighbour.PositionToFace != WorldPosition)
        {
          continue;
        }

        if (!IsMoveAndAttack || neighbour != EnemyToFace)
        {
          neighbour.DoOnNeighbourChanged(this, true, FormationMoveBehaviour.MoveToDummyFormation, this, null, null);
        }
      }
    }

    /// <summary>
    /// Moves the holder to the new tile. When leaving the first tile, enemies next to the start
    /// tile that are not the target and not on the new tile react to the change.
    /// </summary>
    public void OnNewTileReached(int newTileIndex, bool isFirstTile, bool isLastTile)
    {
      if (newTileIndex == -1)
      {
        Cyrotor.Diagnostics.LogError("Invalid unit position!");
        return;
      }

      Cyrotor.Mercury.WorldPosition newPosition = new Cyrotor.Mercury.WorldPosition(newTileIndex);
      int previousTileIndex = PresentationEntityHolder.TileIndex;
      PresentationEntityHolder.OnPresentationUnitTileReached(previousTileIndex, newTileIndex, isLastTile);
      if (isFirstTile)
      {
        Cyrotor.Mercury.WorldPosition previousPosition = new Cyrotor.Mercury.WorldPosition(previousTileIndex);
        System.Collections.Generic.List<PresentationUnit> enemyNeighbours = PresentationEntityHolder.GetEnemyNeighbours(previousPosition);
        for (int index = 0; index < enemyNeighbours.Count; index++)
        {
          PresentationUnit neighbour = enemyNeighbours[index];
          if (neighbour != null && neighbour != EnemyToFace && neighbour.WorldPosition != newPosition)
          {
            neighbour.DoOnNeighbourChanged(this, true, FormationMoveBehaviour.MoveToDummyFormation, null, null, null);
          }
        }
      }
    }

    /// <summary>
    /// Advances the holder one frame along the path. It starts a segment when needed, moves and
    /// turns the holder, swaps pawns on embark or disembark, and reports each tile reached. After
    /// the last tile it enters Finalize and waits for the pawns.
    /// </summary>
    private void UpdateMoveLoop()
    {
      if (MoveAlongTilesState != Cyrotor.Mercury.Presentation.PresentationUnit.MoveAlongPathState.MoveLoop)
      {
        return;
      }

      ApplyPathChange();
      if (startNewSegment)
      {
        // pathIndex is incremented before use, so the first segment runs from step 0 to step 1 and
        // uses movementDatas[0].
        pathIndex++;
        UnityEngine.Vector3 segmentStart = PresentationEntityHolder.Transform.position;
        int tileIndex = CurrentMovementPath.Steps[pathIndex].TileIndex;
        UnityEngine.Vector3 segmentEnd = Presentation.PresentationWorldController.GetWorldPositionInUnityWorld(tileIndex, true);
        float worldWidth = Cyrotor.Mercury.Interop.Snapshots.WorldSnapshot.PresentationData.WorldWidth * HexagonWidth;
        float deltaX = segmentEnd.x - segmentStart.x;
        while (deltaX > DoubleHexagonWidth)
        {
          segmentEnd.x -= worldWidth;
          deltaX = segmentEnd.x - segmentStart.x;
        }

        while (deltaX < -DoubleHexagonWidth)
        {
          segmentEnd.x += worldWidth;
          deltaX = segmentEnd.x - segmentStart.x;
        }

        movementDirection = segmentEnd - segmentStart;
        presentationUnitMovementData = movementDatas[pathIndex - 1];
        angleStart = PresentationEntityHolder.Transform.eulerAngles.y;
        distancePercent = 0f;
        // A zero-length segment is marked done at once.
        if (UnityEngine.Mathf.Approximately(movementDirection.magnitude, 0f))
        {
          distancePercent = 1f;
        }

        startNewSegment = false;
        int transition = (int)CurrentMovementPath.Steps[pathIndex].Transition;
        // An embark or disembark step swaps the pawn set a quarter of the way through the segment.
        updatePawnsInMovement = (transition & EmbarkTransitionFlag) != 0 || (transition & DisembarkTransitionFlag) != 0;
      }

      worldPositionOnPath = new Cyrotor.Mercury.WorldPosition(CurrentMovementPath.Steps[pathIndex - 1].TileIndex);
      nextWorldPositionOnPath = new Cyrotor.Mercury.WorldPosition(CurrentMovementPath.Steps[pathIndex].TileIndex);
      if (distancePercent < 1f)
      {
        // Distance scales with frame time and the holder's time scale. The turn is interpolated
        // from the segment's start yaw to its end angle.
        float moveDistance = movementSpeed * UnityEngine.Time.deltaTime * PresentationEntityHolder.GetTimescale();
        distancePercent = PerformMovementStep(PresentationEntityHolder.Transform, movementDirection, moveDistance, distancePercent);
        int angle = UnityEngine.Mathf.RoundToInt(UnityEngine.Mathf.LerpAngle(angleStart, presentationUnitMovementData.AngleEnd, distancePercent));
        SetFormationAngle(angle);
        if (updatePawnsInMovement && distancePercent >= 0.25f)
        {
          updatePawnsInMovement = false;
          bool useSeaPawn = ((int)CurrentMovementPath.Steps[pathIndex].Transition & EmbarkTransitionFlag) != 0;
          SwapToNavalPawn(useSeaPawn);
        }

        // Waits for the next frame until the segment end is reached.
        if (!UnityEngine.Mathf.Approximately(distancePercent, 1f) && distancePercent < 1f)
        {
          return;
        }
      }

      bool pathEnded = CurrentMovementPath.StepCount == 0 || pathIndex < 0 || pathIndex >= CurrentMovementPath.StepCount;
      if (!pathEnded)
      {
        UnityEngine.Vector3 positionBefore = PresentationEntityHolder.Transform.position;
        OnNewTileReached(CurrentMovementPath.Steps[pathIndex].TileIndex, pathIndex == 1, pathIndex == CurrentMovementPath.StepCount - 1);
        // Keeps the holder's interpolated position across the tile update, unless that update
        // moved it more than two hex widths, as a wrap does.
        if (UnityEngine.Mathf.Abs((PresentationEntityHolder.Transform.position - positionBefore).x) <= DoubleHexagonWidth)
        {
          PresentationEntityHolder.Transform.position = positionBefore;
        }
      }

      if (!pathEnded && pathIndex != CurrentMovementPath.StepCount - 1)
      {
        startNewSegment = true;
        return;
      }

      // Stops the move sound, updates the safe state, and hands completion to the waiter for pawn
      // movement.
      PresentationEntityHolder.EndMoveAudio();
      MoveAlongTilesState = Cyrotor.Mercury.Presentation.PresentationUnit.MoveAlongPathState.Finalize;
      IsSafe = PresentationEntityHolder.IsSafe();
      waitForPawnsMovementCompletion_UponCompletion = onPawnsMovementCompletedCallbackCached;
      UpdateWaitForPawnsMovementCompletion();
    }

    /// <summary>
    /// Restarts the loop on a new path from step 0 and recomputes the speed from the shortest pawn
    /// path. An empty path only clears the flag.
    /// </summary>
    private void ApplyPathChange()
    {
      if (!PathHasChanged)
      {
        return;
      }

      PathHasChanged = false;
      if (CurrentMovementPath.StepCount == 0)
      {
        return;
      }

      pathIndex = 0;
      shortestPawnPathLength = float.MaxValue;
      for (int index = 0; index < Pawns.Count; index++)
      {
        PresentationPawn pawn = Pawns[index];
        if (pawn.TotalPathLength < shortestPawnPathLength)
        {
          shortestPawnPathLength = pawn.TotalPathLength;
        }
      }

      speedMultiplier = 1f;
      if (shortestPawnPathLength < WorkingPathLength)
      {
        speedMultiplier = WorkingPathLength / shortestPawnPathLength;
      }

      movementSpeed = Cyrotor.Mercury.Data.Simulation.UnitDefinitionExtension.GetMovementSpeed(UnitDefinition, MovementType) * speedMultiplier;
      startNewSegment = true;
    }

    /// <summary>
    /// Each frame: deferred count fix, pawn updates, then every pending wait in a fixed order. The
    /// move loop runs after the movement waiters, and face and damage updates come last.
    /// </summary>
    internal void OnUpdate()
    {
      UpdatePawnsCountWhenNotMoving();
      for (int index = Pawns.Count - 1; index >= 0; index--)
      {
        Pawns[index].OnUpdate();
      }

      UpdateWaitForNoMetaStateChange();
      UpdateWaitForNoFightingFSMRunning();
      UpdateDoOnNeighbourChangedWait(null, null);
      UpdateWaitForPawnsAvailabilityMovement();
      UpdateWaitForPawnsAvailabilityRotation();
      UpdateWaitForPawnsMovement();
      UpdateWaitForPawnsMovementCompletion();
      UpdateMoveLoop();
      UpdatePawnsToReplace();
      UpdateWaitForFacingEnemyAvailability();
      UpdateWaitForPawnFaceEnemyCompletion();
      UpdateDamagedFreeEvents();
    }

    /// <summary>
    /// Fires once the unit is loaded, all pawns are fully available, and the holder is neither
    /// locked by an order nor delayed by battle.
    /// </summary>
    private void UpdateWaitForPawnsAvailabilityRotation()
    {
      if (WaitForPawnsAvailabilityRotation_UponCompletion == null)
      {
        return;
      }

      if (!IsLoaded)
      {
        return;
      }

      if (!AreAllPawnsAvailable(false, false, true, true))
      {
        return;
      }

      if (PresentationEntityHolder.IsLockedByOrder())
      {
        return;
      }

      if (PresentationEntityHolder.IsDelayedByBattle())
      {
        return;
      }

      UnitActionComplete uponCompletion = WaitForPawnsAvailabilityRotation_UponCompletion;
      WaitForPawnsAvailabilityRotation_UponCompletion = null;
      uponCompletion?.Invoke(this);
    }

    /// <summary>
    /// Same checks as the rotation wait, except that moving pawns do not block it.
    /// </summary>
    private void UpdateWaitForPawnsAvailabilityMovement()
    {
      if (WaitForPawnsAvailabilityMovement_UponCompletion == null)
      {
        return;
      }

      if (!IsLoaded)
      {
        return;
      }

      if (!AreAllPawnsAvailable(false, true, true, true))
      {
        return;
      }

      if (PresentationEntityHolder.IsLockedByOrder())
      {
        return;
      }

      if (PresentationEntityHolder.IsDelayedByBattle())
      {
        return;
      }

      UnitActionComplete uponCompletion = WaitForPawnsAvailabilityMovement_UponCompletion;
      WaitForPawnsAvailabilityMovement_UponCompletion = null;
      uponCompletion?.Invoke(this);
    }

    internal void OnLateUpdate()
    {
      int count = Pawns.Count;
      for (int index = 0; index < count; index++)
      {
        Pawns[index].OnLateUpdate();
      }
    }

    /// <summary>
    /// Releases other pending waits, builds world points, jitters dummies, teleports the grid to
    /// face the destination, and starts each pawn on the tiles. The loop starts once any pawn is
    /// moving. The final pawns angle is kept so a later pawn rebuild can reuse it.
    /// </summary>
    private void DoMoveAlongTiles_StartMovement(Cyrotor.Mercury.Presentation.PresentationUnit unit)
    {
      int finalFormationAngle = doMoveAlongTiles_FinalFormationAngle;
      int finalPawnsAngle = doMoveAlongTiles_FinalPawnsAngle;
      int destinationTileIndex = CurrentMovementPath.Steps[CurrentMovementPath.StepCount - 1].TileIndex;
      Cyrotor.Mercury.WorldPosition destination = new Cyrotor.Mercury.WorldPosition(destinationTileIndex);
      System.Collections.Generic.List<UnityEngine.Vector3> points = new System.Collections.Generic.List<UnityEngine.Vector3>();
      CancelAllAsyncWait();
      FillUnityWorldPosition(this, ref CurrentMovementPath, points);
      for (int index = Formation.DummyCount - 1; index >= 0; index--)
      {
        Formation.Dummies[index].LocalTranslation(GetRandomDummyOffset(false));
      }

      MovementType = PresentationEntityHolder.GetMovementType(ref CurrentMovementPath);
      FlipPawnsGrid(destination, FormationMoveBehaviour.Teleport, false, false, null, 5f);
      // Only a melee unit that attacks after moving, at charge or run speed, counts as charging.
      IsCharging = IsMoveAndAttack && !PresentationEntityHolder.IsRangedUnit() && (MovementType == Cyrotor.Mercury.Data.World.UnitMovementType.Charge || MovementType == Cyrotor.Mercury.Data.World.UnitMovementType.Run);
      movementDatas = ComputeMovementDatas(points, finalFormationAngle);
      shortestPawnPathLength = float.MaxValue;
      bool useUndisciplinedVariation = !PresentationUnitDefinition.CoordinationValues.UseDisciplinedVariation;
      PresentationPawn.MoveAlongTiles moveAlongTiles = new PresentationPawn.MoveAlongTiles(movementDatas, MovementType, finalPawnsAngle, useUndisciplinedVariation);
      int pawnCount = Pawns.Count;
      for (int index = 0; index < pawnCount; index++)
      {
        PresentationPawn pawn = Pawns[index];
        pawn.DoMoveAlongTiles(ref moveAlongTiles, null);
        if (pawn.TotalPathLength < shortestPawnPathLength)
        {
          shortestPawnPathLength = pawn.TotalPathLength;
        }
      }

      AveragePawnsSpeedMultiplier();
      waitForPawnsMovement_UponCompletion = DoMoveAlongTiles_StartMoveLoop;
      UpdateWaitForPawnsMovement();
      doMoveAlongTiles_FinalFormationAngle = int.MaxValue;
    }

    /// <summary>
    /// Fires as soon as any pawn is moving.
    /// </summary>
    private void UpdateWaitForPawnsMovement()
    {
      if (waitForPawnsMovement_UponCompletion == null)
      {
        return;
      }

      if (!IsAnyPawnMoving(false))
      {
        return;
      }

      UnitActionComplete uponCompletion = waitForPawnsMovement_UponCompletion;
      waitForPawnsMovement_UponCompletion = null;
      uponCompletion.Invoke(this);
    }

    /// <summary>
    /// Enters the loop and runs its first frame at once, with speed raised to match the shortest
    /// pawn path. For example, a working length of 20 and a shortest pawn path of 16 give a
    /// multiplier of 1.25.
    /// </summary>
    private void DoMoveAlongTiles_StartMoveLoop(Cyrotor.Mercury.Presentation.PresentationUnit unit)
    {
      MoveAlongTilesState = Cyrotor.Mercury.Presentation.PresentationUnit.MoveAlongPathState.MoveLoop;
      PresentationEntityHolder.DoBeginMoveAudio();
      speedMultiplier = 1f;
      if (shortestPawnPathLength < WorkingPathLength)
      {
        speedMultiplier = WorkingPathLength / shortestPawnPathLength;
      }

      movementSpeed = Cyrotor.Mercury.Data.Simulation.UnitDefinitionExtension.GetMovementSpeed(UnitDefinition, MovementType) * speedMultiplier;
      pathIndex = 0;
      startNewSegment = true;
      PathHasChanged = false;
      UpdateMoveLoop();
    }

    /// <summary>
    /// Completes when no pawn is moving along tiles and none is charging.
    /// </summary>
    private void UpdateWaitForPawnsMovementCompletion()
    {
      if (waitForPawnsMovementCompletion_UponCompletion == null)
      {
        return;
      }

      if (IsAnyPawnMoving(true))
      {
        return;
      }

      if (IsAnyPawnCharging())
      {
        return;
      }

      UnitActionComplete uponCompletion = waitForPawnsMovementCompletion_UponCompletion;
      waitForPawnsMovementCompletion_UponCompletion = null;
      uponCompletion.Invoke(this);
    }

    /// <summary>
    /// Resets the move state before calling the stored completion, which is cleared first so it
    /// runs once.
    /// </summary>
    private void DoMoveAlongTiles_Finish(Cyrotor.Mercury.Presentation.PresentationUnit unit)
    {
      IsCharging = false;
      IsMoveAndAttack = false;
      MoveAlongTilesState = Cyrotor.Mercury.Presentation.PresentationUnit.MoveAlongPathState.None;
      MovementType = Cyrotor.Mercury.Data.World.UnitMovementType.Idle;
      if (doMoveAlongTiles_UponCompletion != null)
      {
        UnitActionComplete uponCompletion = doMoveAlongTiles_UponCompletion;
        doMoveAlongTiles_UponCompletion = null;
        uponCompletion.Invoke(this);
      }
    }

    /// <summary>
    /// Builds one entry per pair of points. The first segment starts from the holder's real
    /// position, yaw and forward. Angles add up signed turns and are not wrapped, so 350 plus 30
    /// gives 380. The last segment can take finalFormationAngle, and WorkingPathLength is the sum
    /// of the lengths.
    /// </summary>
    private Cyrotor.Mercury.Presentation.PresentationUnitMovementData[] ComputeMovementDatas(System.Collections.Generic.List<UnityEngine.Vector3> smoothPoints, int finalFormationAngle)
    {
      PresentationUnitMovementData[] datas = new PresentationUnitMovementData[smoothPoints.Count - 1];
      int holderAngle = UnityEngine.Mathf.RoundToInt(PresentationEntityHolder.Transform.eulerAngles.y);
      WorkingPathLength = 0f;
      UnityEngine.Vector3 holderPosition = PresentationEntityHolder.Transform.position;
      for (int index = 0; index < datas.Length; index++)
      {
        bool isFirstSegment = index == 0;
        UnityEngine.Vector3 pointStart = isFirstSegment ? holderPosition : smoothPoints[index];
        UnityEngine.Vector3 pointEnd = smoothPoints[index + 1];
        int segmentAngleStart = isFirstSegment ? holderAngle : datas[index - 1].AngleEnd;
        UnityEngine.Vector3 previousDirection = isFirstSegment ? PresentationEntityHolder.Transform.forward : datas[index - 1].DirectionNormalized;
        int angleEnd;
        UnityEngine.Vector3 direction;
        ComputeAngles(pointStart, pointEnd, previousDirection, segmentAngleStart, out angleEnd, out direction);
        if (index == datas.Length - 1 && finalFormationAngle != int.MaxValue)
        {
          angleEnd = finalFormationAngle;
        }

        datas[index] = new PresentationUnitMovementData { AngleEnd = angleEnd, AngleStart = segmentAngleStart, DirectionNormalized = direction.normalized, PointEnd = pointEnd, Length = direction.magnitude };
        WorkingPathLength += datas[index].Length;
      }

      return datas;
    }

    /// <summary>
    /// The vertical part is dropped, so lengths and turns are horizontal.
    /// </summary>
    private void ComputeAngles(UnityEngine.Vector3 pointStart, UnityEngine.Vector3 pointEnd, UnityEngine.Vector3 previousDirection, int angleStart, out int angleEnd, out UnityEngine.Vector3 direction)
    {
      direction = pointEnd - pointStart;
      direction.y = 0f;
      angleEnd = angleStart + UnityEngine.Mathf.RoundToInt(UnityEngine.Vector3.SignedAngle(previousDirection, direction, UnityEngine.Vector3.up));
    }

    /// <summary>
    /// Creates ceil(DummyCount × health) pawns from the highest dummy index down, then teleports
    /// them facing 180 degrees and shows them. A rebuild during the move loop sends the new pawns
    /// to the next step and restarts them on the remaining segments.
    /// </summary>
    private void InstantiatePawns()
    {
      InitializePawnsAndFormations();
      PopulateHumanVariationsBySlot();
      PopulateMountVariationsBySlot();
      float healthRatio = PresentationEntityHolder.GetHealthRatio();
      // A non-aerial unit with zero or negative health is logged and left unloaded.
      if (healthRatio <= 0f && !IsAerial)
      {
        Cyrotor.Diagnostics.LogError(string.Format("Trying to instantiate unit #{0} with a null or negative health ratio.", GUID));
        return;
      }

      for (int pawnCount = UnityEngine.Mathf.CeilToInt(Formation.DummyCount * healthRatio); pawnCount > 0; pawnCount--)
      {
        InstantiatePawn(pawnCount - 1);
      }

      FlipPawnsGrid(FormationInitialAngle, FormationMoveBehaviour.Teleport, true, true, null, 5f);
      int count = Pawns.Count;
      for (int index = 0; index < count; index++)
      {
        Pawns[index].gameObject.SetActive(true);
        Pawns[index].Display(IsVisible);
      }

      BreakFormationIfNotEnoughPawns(count);
      UpdatePawnsAnimationMetaState();
      IsLoaded = true;
      if (CurrentMovementPath.StepCount > 0 && MoveAlongTilesState == Cyrotor.Mercury.Presentation.PresentationUnit.MoveAlongPathState.MoveLoop)
      {
        if (pathIndex < CurrentMovementPath.StepCount - 1)
        {
          FlipPawnsGrid(new Cyrotor.Mercury.WorldPosition(CurrentMovementPath.Steps[pathIndex + 1].TileIndex), FormationMoveBehaviour.Teleport, true, true, null, 5f);
        }
        else
        {
          FlipPawnsGrid(new Cyrotor.Mercury.WorldPosition(CurrentMovementPath.Steps[pathIndex].TileIndex), FormationMoveBehaviour.Teleport, true, true, null, 5f);
        }

        shortestPawnPathLength = float.MaxValue;
        bool useUndisciplinedVariation = !PresentationUnitDefinition.CoordinationValues.UseDisciplinedVariation;
        MovementType = PresentationEntityHolder.GetMovementType(ref CurrentMovementPath);
        PresentationPawn.MoveAlongTiles moveAlongTiles = new PresentationPawn.MoveAlongTiles(movementDatas, MovementType, doMoveAlongTiles_FinalPawnsAngle, useUndisciplinedVariation);
        moveAlongTiles.StartingIndex = pathIndex - 1;
        for (int index = 0; index < count; index++)
        {
          PresentationPawn pawn = Pawns[index];
          pawn.TeleportToDummy();
          pawn.DoMoveAlongTiles(ref moveAlongTiles, null);
          if (pawn.TotalPathLength < shortestPawnPathLength)
          {
            shortestPawnPathLength = pawn.TotalPathLength;
          }
        }
      }
    }

    /// <summary>
    /// Creates the pawn for a dummy. The slot's restriction bucket and chosen index pick the pawn
    /// definition, and a dummy outside the slot grid uses slot [0][0].
    /// </summary>
    private Cyrotor.Mercury.Presentation.PresentationPawn InstantiatePawn(int dummyIndex)
    {
      Cyrotor.Mercury.Data.PresentationUnitFormationDummy dummy = Formation.Dummies[dummyIndex];
      VariationBySlot variation;
      if (variationGrid.Length > dummy.RowIndex && variationGrid[dummy.RowIndex].Length > dummy.ColumnIndex)
      {
        variation = variationGrid[dummy.RowIndex][dummy.ColumnIndex];
      }
      else
      {
        variation = variationGrid[0][0];
      }

      GetChosenIndex(ref variation);
      int chosenIndex = variation.ChosenIndex;
      int restrictionIndex = (int)variation.Restriction;
      Cyrotor.Mercury.Data.World.PresentationPawnDefinition pawnDefinition = pawnDefinitionsPerFormationRestriction[restrictionIndex][chosenIndex];
      PresentationPawn pawn = PresentationPawn.InstantiatePawn(PresentationEntityFactoryControllerSettings.Instance.PresentationPawnPrefab, PresentationEntityHolder.GetPawnsContainer(), pawnDefinition, this, dummy, true);
      RegisterPawn(pawn);
      return pawn;
    }

    /// <summary>
    /// Brings the pawn count to ceil(clamp01(health) × DummyCount) once no pawn moves. Missing
    /// pawns are created on free dummies in index order, and extra ones die from the end of the
    /// list. Regaining enough pawns restores a broken formation.
    /// </summary>
    private void UpdatePawnsCountWhenNotMoving()
    {
      if (!doUpdatePawnsCountWhenNotMoving || IsAnyPawnMoving(false))
      {
        return;
      }

      int dummyCount = Formation.DummyCount;
      int pawnCount = Pawns.Count;
      int expectedPawnCount = UnityEngine.Mathf.CeilToInt(UnityEngine.Mathf.Clamp01(PresentationEntityHolder.GetHealthRatio()) * dummyCount);
      int pawnsToCreate = expectedPawnCount - pawnCount;
      if (pawnsToCreate == 0)
      {
        Cyrotor.Diagnostics.LogWarning("UpdatePawnsCountWhenNotMoving called while pawnsToCreate is zero! Nothing to do!");
      }

      if (pawnsToCreate > 0)
      {
        for (int dummyIndex = 0; dummyIndex < dummyCount && pawnsToCreate > 0; dummyIndex++)
        {
          Cyrotor.Mercury.Data.PresentationUnitFormationDummy dummy = Formation.Dummies[dummyIndex];
          bool isFree = true;
          for (int index = 0; index < pawnCount; index++)
          {
            if (Pawns[index].Dummy == dummy)
            {
              isFree = false;
              break;
            }
          }

          if (isFree)
          {
            PresentationPawn pawn = InstantiatePawn(dummyIndex);
            pawn.gameObject.SetActive(true);
            pawn.Display(IsVisible);
            pawnsToCreate--;
          }
        }

        if (expectedPawnCount != Pawns.Count)
        {
          Cyrotor.Diagnostics.LogError(string.Format("{0} : {1} != {2}", this, Pawns.Count, expectedPawnCount));
        }

        if (IsFormationBroken && PresentationUnitDefinition.FormationBehaviour != null && (float)Pawns.Count / Formation.DummyCount >= PresentationUnitDefinition.FormationBehaviour.MinimumPawnsPercentage)
        {
          IsFormationBroken = false;
          for (int index = Pawns.Count - 1; index >= 0; index--)
          {
            Pawns[index].UpdateAnimationMetaState(false, null);
          }
        }
      }
      else if (pawnsToCreate < 0)
      {
        for (int index = Pawns.Count - 1; index >= 0; index--)
        {
          Pawns[index].TriggerDeath(true, -1, null, null);
          pawnsToCreate++;
          if (pawnsToCreate == 0)
          {
            break;
          }
        }
      }

      doUpdatePawnsCountWhenNotMoving = false;
    }

    /// <summary>
    /// Draws a definition index in [0, count) from the slot's bucket when none is chosen yet.
    /// </summary>
    private void GetChosenIndex(ref Cyrotor.Mercury.Presentation.PresentationUnit.VariationBySlot variationGrid)
    {
      if (variationGrid.ChosenIndex == -1)
      {
        int definitionCount = pawnDefinitionsPerFormationRestriction[(int)variationGrid.Restriction].Count;
        variationGrid.ChosenIndex = Random.Next(0, definitionCount);
      }
    }

    /// <summary>
    /// Uses the affinity that matches VisualAffinityName, or the first one, and sorts its pawn
    /// definitions into the two restriction buckets. Existing lists are cleared and reused.
    /// </summary>
    private void PopulateHumanVariationsBySlot()
    {
      if (PresentationUnitDefinition.PawnDefinitionsPerVisualAffinities == null || PresentationUnitDefinition.PawnDefinitionsPerVisualAffinities.Length == 0)
      {
        Cyrotor.Diagnostics.LogError(string.Format("No Variation for this presentation unit definition {0}.", PresentationUnitDefinition.Name));
        return;
      }

      int affinityIndex = -1;
      int affinityCount = PresentationUnitDefinition.PawnDefinitionsPerVisualAffinities.Length;
      for (int index = 0; index < affinityCount; index++)
      {
        if (PresentationUnitDefinition.PawnDefinitionsPerVisualAffinities[index].VisualAffinityName == VisualAffinityName)
        {
          affinityIndex = index;
          break;
        }
      }

      if (affinityIndex < 0)
      {
        affinityIndex = 0;
      }

      int restrictionCount = 2;
      if (pawnDefinitionsPerFormationRestriction == null || pawnDefinitionsPerFormationRestriction.Length != restrictionCount)
      {
        pawnDefinitionsPerFormationRestriction = new System.Collections.Generic.List<Cyrotor.Mercury.Data.World.PresentationPawnDefinition>[restrictionCount];
        for (int index = 0; index < restrictionCount; index++)
        {
          pawnDefinitionsPerFormationRestriction[index] = new System.Collections.Generic.List<Cyrotor.Mercury.Data.World.PresentationPawnDefinition>();
        }
      }
      else
      {
        for (int index = 0; index < restrictionCount; index++)
        {
          pawnDefinitionsPerFormationRestriction[index].Clear();
        }
      }

      Cyrotor.Mercury.Data.World.PresentationPawnDefinition[] pawnDefinitions = PresentationUnitDefinition.PawnDefinitionsPerVisualAffinities[affinityIndex].PresentationPawns;
      int definitionCount = pawnDefinitions.Length;
      for (int index = 0; index < definitionCount; index++)
      {
        Cyrotor.Mercury.Data.World.PresentationPawnDefinition pawnDefinition = pawnDefinitions[index];
        pawnDefinitionsPerFormationRestriction[(int)pawnDefinition.SlotRestriction].Add(pawnDefinition);
      }
    }

    /// <summary>
    /// Same as the human variations, for mounts only. Units that are neither cavalry nor chariot
    /// are skipped.
    /// </summary>
    private void PopulateMountVariationsBySlot()
    {
      if (PresentationUnitDefinition.UnitSpecification != Cyrotor.Mercury.Data.World.UnitSpecification.Cavalry && PresentationUnitDefinition.UnitSpecification != Cyrotor.Mercury.Data.World.UnitSpecification.Chariot)
      {
        return;
      }

      if (PresentationUnitDefinition.MountDefinitionsPerVisualAffinities == null || PresentationUnitDefinition.MountDefinitionsPerVisualAffinities.Length == 0)
      {
        Cyrotor.Diagnostics.LogError(string.Format("No Variation for this presentation unit definition {0}.", PresentationUnitDefinition.Name));
        return;
      }

      int affinityIndex = -1;
      int affinityCount = PresentationUnitDefinition.MountDefinitionsPerVisualAffinities.Length;
      for (int index = 0; index < affinityCount; index++)
      {
        if (PresentationUnitDefinition.MountDefinitionsPerVisualAffinities[index].VisualAffinityName == VisualAffinityName)
        {
          affinityIndex = index;
          break;
        }
      }

      if (affinityIndex < 0)
      {
        affinityIndex = 0;
      }

      int restrictionCount = 2;
      if (mountDefinitionsPerFormationRestriction == null || mountDefinitionsPerFormationRestriction.Length != restrictionCount)
      {
        mountDefinitionsPerFormationRestriction = new System.Collections.Generic.List<Cyrotor.Mercury.Data.World.PresentationSecondaryPawnDefinition>[restrictionCount];
        for (int index = 0; index < restrictionCount; index++)
        {
          mountDefinitionsPerFormationRestriction[index] = new System.Collections.Generic.List<Cyrotor.Mercury.Data.World.PresentationSecondaryPawnDefinition>();
        }
      }
      else
      {
        for (int index = 0; index < restrictionCount; index++)
        {
          mountDefinitionsPerFormationRestriction[index].Clear();
        }
      }

      Cyrotor.Mercury.Data.World.PresentationSecondaryPawnDefinition[] mountDefinitions = PresentationUnitDefinition.MountDefinitionsPerVisualAffinities[affinityIndex].PresentationMounts;
      int definitionCount = mountDefinitions.Length;
      for (int index = 0; index < definitionCount; index++)
      {
        Cyrotor.Mercury.Data.World.PresentationSecondaryPawnDefinition mountDefinition = mountDefinitions[index];
        mountDefinitionsPerFormationRestriction[(int)mountDefinition.SlotRestriction].Add(mountDefinition);
      }
    }

    /// <summary>
    /// When path averaging is on, each pawn's speed is scaled by its path length over the mean. For
    /// example, lengths 10, 12 and 14 average 12, giving 0.83, 1 and 1.17, so pawns arrive
    /// together. A zero total or zero-length pawns are left alone.
    /// </summary>
    private void AveragePawnsSpeedMultiplier()
    {
      if (!PresentationUnitDefinition.CoordinationValues.AveragePathLength)
      {
        return;
      }

      float averagePathLength = 0f;
      int pawnCount = Pawns.Count;
      for (int index = 0; index < pawnCount; index++)
      {
        averagePathLength += Pawns[index].TotalPathLength;
      }

      if (averagePathLength == 0f)
      {
        return;
      }

      averagePathLength /= pawnCount;
      for (int index = 0; index < pawnCount; index++)
      {
        PresentationPawn pawn = Pawns[index];
        if (pawn.TotalPathLength > 0f)
        {
          pawn.UnitSpeedMultiplier = pawn.TotalPathLength / averagePathLength;
        }
      }
    }

    /// <summary>
    /// Rebuilds the pawns from the land or naval transport definition for the current step.
    /// </summary>
    private void SwapToNavalPawn(bool useSeaPawn)
    {
      IsLoaded = false;
      ReleasePawns();
      if (!useSeaPawn)
      {
        PresentationUnitDefinition = UnitDefinition.PresentationUnitDefinition;
      }
      else
      {
        PresentationUnitDefinition = NavalTransportDefinition.PresentationUnitDefinition;
      }

      IsNaval = useSeaPawn;
      InstantiatePawns();
    }

    /// <summary>
    /// Outputs the mean pawn position and normalized mean forward on the ground plane. With no
    /// pawns, the tile center and direction -X are returned and hasPawn is false.
    /// </summary>
    public void GetPawnBarycenter(out UnityEngine.Vector3 pos, out UnityEngine.Vector3 direction, out UnityEngine.Vector3 hexagonCenter, out bool hasPawn)
    {
      pos = UnityEngine.Vector3.zero;
      direction = UnityEngine.Vector3.zero;
      int pawnCount = Pawns.Count;
      if (pawnCount > 0)
      {
        for (int index = 0; index < pawnCount; index++)
        {
          pos += Pawns[index].Transform.position;
          direction += Pawns[index].Transform.forward;
        }

        pos /= pawnCount;
        direction.y = 0f;
        direction = direction.normalized;
        hexagonCenter = Cyrotor.Mercury.WorldPositionExtensions.ToVector3(WorldPosition, true);
        hasPawn = true;
        return;
      }

      hexagonCenter = Cyrotor.Mercury.WorldPositionExtensions.ToVector3(WorldPosition, true);
      pos = hexagonCenter;
      direction = new UnityEngine.Vector3(-1f, 0f, 0f);
      hasPawn = false;
    }

    /// <summary>
    /// Hex width in world units. Double of it is the largest x jump between points before it counts
    /// as a world wrap.
    /// </summary>
    private static readonly float HexagonWidth = Cyrotor.Mercury.Terrain.TerrainHexagonMath.TerrainUniformScale * Cyrotor.Mercury.Terrain.HexagonMath.ColAxis.x;
    private static readonly float DoubleHexagonWidth = HexagonWidth * 2f;

    /// <summary>
    /// Queued refill request for a removed pawn.
    /// </summary>
    private struct PawnToReplaceData
    {
      public Cyrotor.Mercury.Presentation.PresentationPawn PawnRemoved;
      public Cyrotor.Mercury.Data.PresentationUnitFormationDummy NewDummy;
      public bool MovePawn;
      public Cyrotor.Mercury.Presentation.UnitActionComplete UponCompletion;

      public PawnToReplaceData(Cyrotor.Mercury.Presentation.PresentationPawn pawnRemoved, bool movePawn, Cyrotor.Mercury.Presentation.UnitActionComplete uponCompletion = null)
      {
        PawnRemoved = pawnRemoved;
        // The dummy is captured when the request is made, because unregistering the pawn later
        // clears its dummy.
        NewDummy = pawnRemoved.Dummy;
        MovePawn = movePawn;
        UponCompletion = uponCompletion;
      }
    }

    /// <summary>
    /// None means idle. Setup runs from the move request until the loop starts. MoveLoop advances
    /// the holder, and Finalize waits for the pawns to stop.
    /// </summary>
    public enum MoveAlongPathState
    {
      None,
      Setup,
      MoveLoop,
      Finalize,
    }

    /// <summary>
    /// Slot restriction and drawn definition index. A ChosenIndex of -1 means no draw yet.
    /// </summary>
    public struct VariationBySlot
    {
      public Cyrotor.Mercury.Data.World.FormationSlotRestriction Restriction;
      public int ChosenIndex;
    }
  }
}

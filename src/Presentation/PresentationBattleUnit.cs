/*
 * Drives the on-screen form of one battle unit. It holds the battle report data for the unit,
 * keeps the arena's tile-to-unit map in step as the unit moves or teleports, and plays moves,
 * attacks and returns to the army through its PresentationUnit. Report data can be parked under a
 * battle order index and applied later, while a queue of order indexes records which order
 * currently locks the unit. Path steps and per-tile report entries are kept as parallel arrays,
 * and each reached tile applies its matching entry. Waiting for no movement, destroying after a
 * fight and coordinating pawn attack movement are stored as flags or callbacks and polled on every
 * OnUpdate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Cyrotor;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
/// <summary>
/// A holder whose PresentationUnit's pawns are drawn for one battle participant's unit, and which
/// the battle can target as an attackable entity.
/// </summary>
public class PresentationBattleUnit : PresentationUnitHolder, IPresentationBattleEntityAttackable
{
  public PresentationBattle PresentationBattle;
  public PresentationUnitsFightData FightData;
  public ChoreographyRoleType ChoreographyRole;
  public bool CanRetaliate;
  /// <summary>
  /// The unit that attacks this one in the current choreography. DoOnFightEnded clears it, and
  /// while it is set a non-attacker keeps to formation behaviour.
  /// </summary>
  public PresentationBattleUnit TargetedByUnit;
  /// <summary>
  /// The unit this one attacks. A cavalry unit charges only while this is set and otherwise fights
  /// in melee.
  /// </summary>
  public PresentationBattleUnit TargetUnit;
  /// <summary>
  /// The path being played. Step 0 is the tile the unit started from, so it is never read back when
  /// a tile is reached.
  /// </summary>
  public AStarResults Path;
  /// <summary>
  /// The index of the last step reached. The unit counts as moving while this is below StepCount -
  /// 1.
  /// </summary>
  public int CurrentPathIndex;
  /// <summary>
  /// The report state that is currently applied. Each time it is replaced, LockedByBattleOrderIndex
  /// is stamped again with the front of the order queue.
  /// </summary>
  private BattleReportUnitInfo battleUnitInfo;
  /// <summary>
  /// A non-null value means a return to the army is in progress. OnUpdate then hides the unit once
  /// its movement reaches the Finalize state.
  /// </summary>
  private UnitActionComplete doReturnToArmy_UponCompletion;
  /// <summary>
  /// A one-shot callback, fired by UpdateWaitForNoMovement once the unit's move state is None.
  /// </summary>
  private UnitActionComplete waitForNoMovement_UponCompletion;
  private bool doCoordinatePawnsAttackMovement;
  private UnitActionComplete doCoordinatePawnsAttackMovement_UponCompletion;
  private UnitActionComplete onNeighbourChangedCompleted;
  /// <summary>
  /// Set when health falls to zero or below. The unit is only released once UpdateDestroyAfterFight
  /// finds no pawns left and none fighting.
  /// </summary>
  private bool doDestroyAfterFight;
  /// <summary>
  /// Runs parallel to Path.Steps: entry i is the report state to show once step i is reached.
  /// StartMove grows it along with the path.
  /// </summary>
  private ListOfStruct<BattleReportUnitInfo> battleUnitInfoPerTile = new ListOfStruct<BattleReportUnitInfo>(12);
  /// <summary>
  /// Report data parked per battle order index by SetBattleUnitInfo, waiting for
  /// UnlockBatteUnitInfo.
  /// </summary>
  private Dictionary<int, BattleReportUnitInfo> lockedBattleUnitInfos = new Dictionary<int, BattleReportUnitInfo>();
  /// <summary>
  /// A FIFO of battle order indexes; the front one is the order that currently locks this unit.
  /// Duplicate indexes are not added.
  /// </summary>
  private Queue<int> battleOrderIndexes = new Queue<int>();
  /// <summary>
  /// A reusable result list. Each GetEnemyNeighbours call overwrites it, so callers must not keep
  /// it across calls.
  /// </summary>
  private List<PresentationUnit> workingNeighbourUnits = new List<PresentationUnit>(6);
  /// <summary>
  /// A reusable buffer of six neighbouring positions, filled by GetNeighbours.
  /// </summary>
  private WorldPosition[] workingNeighbours = new WorldPosition[6];

  /// <summary>
  /// The arguments are the old position, the new position, and whether the move is final: the last
  /// path tile, or any teleport.
  /// </summary>
  public event Action<WorldPosition, WorldPosition, bool> PositionChanged;

  public event Action BattleUnitInfoChanged;

  public int EmpireIndex { get; private set; }

  public BattleReportUnitInfo BattleUnitInfo => this.battleUnitInfo;

  /// <summary>
  /// A ref access that lets callers change the report state in place without raising
  /// BattleUnitInfoChanged or updating the participant.
  /// </summary>
  public ref BattleReportUnitInfo BattleUnitInfoRef => ref this.battleUnitInfo;

  public BattleGroupRoleType BattleGroupRole { get; private set; }

  public UnitDefinition Definition { get; private set; }

  ulong IPresentationBattleEntityAttackable.SimulationEntityGuid => this.SimulationEntityGuid;

  WorldPosition IPresentationBattleEntityAttackable.WorldPosition => this.WorldPosition;

  public override bool CanShowHoveredFeedback
  {
    get
    {
      // Before the battle state reaches numeric value 5, units whose role the local empire does
      // not share cannot be hovered.
      bool isEnemyBeforeFight = (int) this.PresentationBattle.CurrentBattleState < 5 && !this.PresentationBattle.DoesLocalEmpireHaveSameRole(this.EmpireIndex);
      return base.CanShowHoveredFeedback && !this.battleUnitInfo.IsDead && !isEnemyBeforeFight;
    }
  }

  /// <summary>
  /// Sets up identity, report state and arena position. CreatePresentationUnit relies on the
  /// position and report data stored here.
  /// </summary>
  public void Initialize(
    PresentationBattle presentationBattle,
    ref BattleReportUnitInfo reportUnitInfo,
    ref PresentationBattleContender contender)
  {
    this.EmpireIndex = contender.EmpireIndex;
    // This runs before PresentationBattle is assigned, so OnBattleUnitInfoChanged skips the
    // participant update here and only raises the event.
    this.SetBattleUnitInfo(ref reportUnitInfo);
    this.SimulationEntityGuid = (ulong) reportUnitInfo.BattleUnitGuid;
    this.PresentationBattle = presentationBattle;
    this.BattleGroupRole = contender.Role;
    UnitDefinition definition = Presentation.PresentationEntityFactoryController.UnitDefinitionDatabase.GetValue(reportUnitInfo.UnitDefinitionName) as UnitDefinition;
    this.Definition = definition;
    // Taken from the definition's ability tag at index 8: when that tag is set, the unit does not
    // retaliate.
    this.CanRetaliate = !definition.TagAsAbilities[8];
    this.name = string.Format("PresentationBattleUnit #{0} ({1}) of empire #{2}", (object) this.SimulationEntityGuid, (object) definition.Name, (object) contender.EmpireIndex);
    this.UpdatePosition(reportUnitInfo.WorldPosition);
    // Registers the unit in the arena's tile map so that neighbour and occupancy lookups can find
    // it.
    this.PresentationBattle.Arena.SetUnitAt(this.WorldPosition, this);
  }

  /// <summary>
  /// Builds the pawns container and the PresentationUnit, then loads pawns for land or water
  /// according to the current tile.
  /// </summary>
  public override void CreatePresentationUnit()
  {
    this.InstantiatePawnsContainer();
    this.PresentationUnit = new PresentationUnit((PresentationUnitHolder) this, this.battleUnitInfo.EmpireIndex)
    {
      Random = this.PresentationBattle.Random
    };
    this.PresentationUnit.SetUnitDefinition(this.battleUnitInfo.UnitDefinitionName);
    this.PresentationUnit.SetNavalTransportDefinition(this.battleUnitInfo.UnitNavalTransportDefinitionName);
    this.PresentationUnit.VisualAffinityName = this.battleUnitInfo.VisualAffinityName;
    bool isNaval = Presentation.PresentationWorldController.IsPositionInWater(this.WorldPosition);
    this.PresentationUnit.UpdatePawns(isNaval);
    // Only logs when the pawn count does not match the health ratio.
    this.CheckPawnCountValidity();
  }

  /// <summary>
  /// With an order index, the data is only parked (replacing any earlier entry for that index), and
  /// the current state and events are left as they are. Without one, the data is applied at once,
  /// stamped with the queue front (-1 when the queue is empty), and the change is announced.
  /// </summary>
  public void SetBattleUnitInfo(ref BattleReportUnitInfo battleUnitInfo, int battleOrderIndex = -1)
  {
    if (battleOrderIndex != -1)
    {
      if (!this.lockedBattleUnitInfos.ContainsKey(battleOrderIndex))
        this.lockedBattleUnitInfos.Add(battleOrderIndex, battleUnitInfo);
      else
        this.lockedBattleUnitInfos[battleOrderIndex] = battleUnitInfo;
    }
    else
    {
      this.battleUnitInfo = battleUnitInfo;
      this.battleUnitInfo.LockedByBattleOrderIndex = this.PeekBattleOrderIndex();
      this.OnBattleUnitInfoChanged();
    }
  }

  /// <summary>
  /// Applies the data parked for the given order. Indexes of zero or below are ignored, and an
  /// index that was never parked throws from the dictionary indexer. The parked entry stays in the
  /// dictionary.
  /// </summary>
  public void UnlockBatteUnitInfo(int battleOrderIndex)
  {
    if (battleOrderIndex <= 0)
      return;
    this.battleUnitInfo = this.lockedBattleUnitInfos[battleOrderIndex];
    this.battleUnitInfo.LockedByBattleOrderIndex = this.PeekBattleOrderIndex();
    this.OnBattleUnitInfoChanged();
  }

  /// <summary>
  /// Releases the pawns, frees the arena tile, and destroys the pawns container and this object.
  /// </summary>
  public void Release()
  {
    if (this.PresentationUnit != null)
    {
      this.PresentationUnit.Release();
      this.PresentationUnit = (PresentationUnit) null;
    }
    if (this.PresentationBattle != null)
    {
      PresentationBattleUnit unitAt;
      // The tile is cleared only if it still holds this unit, so a unit that now stands there is
      // not removed by mistake.
      if (this.PresentationBattle.Arena.TryGetUnitAt(this.WorldPosition, out unitAt) && (UnityEngine.Object) unitAt == (UnityEngine.Object) this)
        this.PresentationBattle.Arena.SetUnitAt(this.WorldPosition, (PresentationBattleUnit) null);
      this.PresentationBattle = (PresentationBattle) null;
    }
    if ((UnityEngine.Object) this.pawnsContainer != (UnityEngine.Object) null)
      UnityEngine.Object.Destroy((UnityEngine.Object) this.pawnsContainer.gameObject);
    // Unity's overloaded equality makes an already destroyed object compare equal to null, so
    // Destroy is not called on it.
    if (!((UnityEngine.Object) this != (UnityEngine.Object) null))
      return;
    UnityEngine.Object.Destroy((UnityEngine.Object) this.gameObject);
  }

  public override void GetCursorInfo(out int priority, out bool hoverable)
  {
    // A unit can be hovered only if it is alive, its battle allows selection, and it is not a
    // hidden enemy before the fight.
    bool isAlive = this.BattleUnitInfo.BattleUnitState == Cyrotor.Mercury.Simulation.BattleUnitState.Alive;
    bool isEnemyBeforeFight = this.PresentationBattle != null && (int) this.PresentationBattle.CurrentBattleState < 5 && !this.PresentationBattle.DoesLocalEmpireHaveSameRole(this.EmpireIndex);
    priority = PresentationEntity.PriorityBattleUnit;
    hoverable = isAlive && this.PresentationBattle != null && this.PresentationBattle.IsBattleStateValidForSelection && !isEnemyBeforeFight;
  }

  /// <summary>
  /// Checks every condition instead of returning at the first one, so str gathers all the reasons.
  /// For example, a 5-step path at index 2 counts as moving because 2 &lt; 4.
  /// </summary>
  public bool IsExecutingBlockingAction(StringBuilder str = null)
  {
    bool isExecuting = false;
    if (this.PresentationUnit == null)
    {
      str?.AppendFormat(string.Format(" - null presentation unit {0}.\n", (object) this.SimulationEntityGuid));
      isExecuting = true;
    }
    if (this.Path.StepCount > 0 && this.CurrentPathIndex < this.Path.StepCount - 1)
    {
      str?.AppendFormat(string.Format(" - unit is moving {0}, index={1}.\n", (object) this.Path, (object) this.CurrentPathIndex));
      isExecuting = true;
    }
    if (this.PresentationUnit != null && this.PresentationUnit.IsExecutingBlockingActionBattle(str))
      isExecuting = true;
    return isExecuting;
  }

  /// <summary>
  /// Hands this holder a different PresentationUnit while keeping the unit where it stands on the
  /// map.
  /// </summary>
  public override void SwapPresentationUnitOwner(PresentationUnit presentationUnit)
  {
    // The outgoing unit is detached from the battle's Random only when it is using that exact
    // instance.
    if (this.PresentationUnit != null && this.PresentationUnit.Random == this.PresentationBattle.Random)
      this.PresentationUnit.Random = (System.Random) null;
    // The position is captured before the base swap so that the incoming unit can be teleported to
    // it.
    WorldPosition worldPosition = this.WorldPosition;
    base.SwapPresentationUnitOwner(presentationUnit);
    if (presentationUnit != null)
      this.TeleportToPosition(worldPosition);
    if (this.PresentationUnit == null)
      return;
    this.PresentationUnit.UpdatePawnsCount();
    // PresentationBattle may already be null here after Release, so the Random becomes null in
    // that case.
    this.PresentationUnit.Random = this.PresentationBattle?.Random;
  }

  public override AnimationMetaState GetPreferredFightAnimationMetaState()
  {
    if (this.IsCavalryUnit())
    {
      if (!((UnityEngine.Object) this.TargetUnit != (UnityEngine.Object) null))
        return AnimationMetaState.Melee;
      return AnimationMetaState.Charge;
    }
    return !this.IsRangedUnit() ? AnimationMetaState.Melee : AnimationMetaState.Ranged;
  }

  /// <summary>
  /// The unit is unsafe when it has an enemy or a position to face, or when any adjacent tile holds
  /// a unit with pawns and a different battle group role. Without a battle or unit, or before state
  /// 5, it is treated as safe.
  /// </summary>
  public override bool IsSafe()
  {
    if (this.PresentationBattle == null || this.PresentationUnit == null || (int) this.PresentationBattle.CurrentBattleState < 5)
      return true;
    if (this.PresentationUnit.EnemyToFace != null || this.PresentationUnit.PositionToFace.IsWorldPositionValid())
      return false;
    this.WorldPosition.GetNeighbours(ref this.workingNeighbours);
    int length = this.workingNeighbours.Length;
    for (int index = 0; index < length; ++index)
    {
      PresentationBattleUnit unitAt;
      if (this.PresentationBattle.Arena.TryGetUnitAt(this.workingNeighbours[index], out unitAt) && unitAt.PresentationUnit != null && unitAt.PresentationUnit.Pawns.Count != 0 && unitAt.BattleGroupRole != this.BattleGroupRole)
        return false;
    }
    return true;
  }

  /// <summary>
  /// Returns the adjacent units of another role that still have pawns, lie within one elevation
  /// step of fromTile and stand on visible tiles.
  /// </summary>
  public override List<PresentationUnit> GetEnemyNeighbours(WorldPosition fromTile)
  {
    this.workingNeighbourUnits.Clear();
    if (this.PresentationBattle == null || this.PresentationUnit == null || (int) this.PresentationBattle.CurrentBattleState < 5)
      return this.workingNeighbourUnits;
    sbyte elevation = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.TileInfo[fromTile.ToTileIndex()].Elevation;
    fromTile.GetNeighbours(ref this.workingNeighbours);
    int length = this.workingNeighbours.Length;
    for (int index = 0; index < length; ++index)
    {
      WorldPosition workingNeighbour = this.workingNeighbours[index];
      int neighbourTileIndex = workingNeighbour.ToTileIndex();
      PresentationBattleUnit unitAt;
      // The elevation difference must be below 2. With fromTile at 3, a neighbour at 4 counts and
      // one at 5 does not.
      if (this.PresentationBattle.Arena.TryGetUnitAt(workingNeighbour, out unitAt) && unitAt.PresentationUnit != null && unitAt.PresentationUnit.Pawns.Count != 0 && unitAt.BattleGroupRole != this.BattleGroupRole && Mathf.Abs(Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.TileInfo[neighbourTileIndex].Elevation - elevation) < 2 && Presentation.PresentationVisibilityController.IsTileVisible(neighbourTileIndex))
        this.workingNeighbourUnits.Add(unitAt.PresentationUnit);
    }
    return this.workingNeighbourUnits;
  }

  public override Transform GetPawnsContainer() => this.pawnsContainer;

  /// <summary>
  /// The fixed-point ratio is clamped to the range 0 to 1 for pawn and UI use.
  /// </summary>
  public override float GetHealthRatio() => Mathf.Clamp01((float) this.battleUnitInfo.HealthRatio);

  public override bool CanPawnsEnterFightAnimationState() => true;

  public override bool CanUnitFaceEnemy()
  {
    // Facing enemies is allowed only in ContenderRound, and only while the unit has no
    // choreography role.
    return (this.PresentationBattle.CurrentBattleState == PresentationBattleStatus.ContenderRound || this.PresentationBattle.CurrentBattleState == PresentationBattleStatus.ContenderRound) && this.ChoreographyRole == ChoreographyRoleType.None;
  }

  public override bool ShouldUseFormationBehaviour()
  {
    // An attacker keeps formation only if it is ranged. Any other unit keeps formation while it is
    // targeted or not safe.
    return this.ChoreographyRole != ChoreographyRoleType.Attacker ? !((UnityEngine.Object) this.TargetedByUnit == (UnityEngine.Object) null) || !this.IsSafe() : this.IsRangedUnit();
  }

  public override bool IsLockedByOrder()
  {
    // The unit is locked when the order at the front of its queue has a positive index and is
    // still executing.
    int index = this.PeekBattleOrderIndex();
    return index > 0 && Snapshots.BattleReportSnapshot.PresentationData.BattleOrderInfo.Data[index].BattleOrderStatus == BattleOrderStatus.Executing;
  }

  public override bool IsDelayedByBattle()
  {
    return this.PresentationBattle != null && (double) this.PresentationBattle.DelayActionForcedTimer > 0.0;
  }

  public override float GetTimescale()
  {
    return this.PresentationBattle != null ? this.PresentationBattle.GetChoreographyTimescale() : base.GetTimescale();
  }

  /// <summary>
  /// Counts distinct tiles, collapsing repeated consecutive steps. For tiles 4,4,5,6,7 the count is
  /// 4, which is above 3, so the unit runs; at 3 or fewer it walks unless this is a
  /// move-and-attack.
  /// </summary>
  public override UnitMovementType GetMovementType(ref AStarResults path)
  {
    int distinctTileCount = 0;
    for (int index = 0; index < path.StepCount; ++index)
    {
      if (index == 0 || (int) path.Steps[index].TileIndex != (int) path.Steps[index - 1].TileIndex)
        ++distinctTileCount;
    }
    return this.PresentationUnit.IsMoveAndAttack || distinctTileCount > 3 ? UnitMovementType.RunOrChargeOrSprint : UnitMovementType.Walk;
  }

  public void FilterFighterSubPawns(ChoreographyCompatibilityFlag choreography)
  {
    // Each pawn filters its own fighter sub-pawns for the given choreography.
    for (int index = this.PresentationUnit.Pawns.Count - 1; index >= 0; --index)
      this.PresentationUnit.Pawns[index].FilterFighterSubPawns(choreography);
  }

  public bool IsAttackable() => !this.battleUnitInfo.IsDead;

  /// <summary>
  /// Starts or extends a move. The per-tile list passed in must hold one entry per input step; the
  /// parameter hides the field of the same name, which is reached through this.
  /// </summary>
  public void StartMove(
    ref AStarResults inputPath,
    ListOfStruct<BattleReportUnitInfo> battleUnitInfoPerTile)
  {
    bool concurrentActionsOnBattleState = this.PresentationBattle.CanStateParallelizeActions();
    // An immobile unit jumps its report data to the final tile's entry and ends its order at once,
    // without moving.
    if (this.IsImmobileUnit())
    {
      Diagnostics.LogWarning(string.Format("[PresentationChoreography] StartMove cannot proceed for #{0} due to immobile unit!", (object) this.SimulationEntityGuid));
      this.SetBattleUnitInfoFromTile(ref battleUnitInfoPerTile.Data[battleUnitInfoPerTile.Length - 1]);
      this.PresentationBattle.OnBattleOrderEnded(this.BattleUnitInfo.LockedByBattleOrderIndex);
    }
    else if (concurrentActionsOnBattleState && this.Path.StepCount > 0 && this.CurrentPathIndex < this.Path.StepCount - 1)
    {
      int firstStepIndex = 0;
      // Drops the first input step if it repeats the tile at the end of the current path, so the
      // unit does not stop twice there.
      if ((int) inputPath.Steps[firstStepIndex].TileIndex == (int) this.Path.Steps[this.Path.StepCount - 1].TileIndex)
        ++firstStepIndex;
      // Shifts out the steps already played. With 6 steps at index 2, steps 2 to 5 move to 0 to 3
      // and the index resets to 0, which keeps the per-tile entries aligned with the steps.
      if (this.CurrentPathIndex > 0)
      {
        int count = this.Path.StepCount - this.CurrentPathIndex;
        if (count == 0)
        {
          this.Path.Clear();
          this.battleUnitInfoPerTile.Clear();
          this.CurrentPathIndex = 0;
        }
        else if (this.CurrentPathIndex > 0)
        {
          Array.Copy((Array) this.Path.Steps, this.CurrentPathIndex, (Array) this.Path.Steps, 0, count);
          Array.Copy((Array) this.battleUnitInfoPerTile.Data, this.CurrentPathIndex, (Array) this.battleUnitInfoPerTile.Data, 0, count);
          this.Path.StepCount = count;
          this.battleUnitInfoPerTile.Length = count;
          this.CurrentPathIndex = 0;
        }
      }
      // Input steps after any skipped one, plus the steps kept. With 5 input steps, 1 skipped and
      // 4 kept, the total is 8. Both arrays are grown to fit before copying.
      int totalStepCount = inputPath.StepCount - firstStepIndex + this.Path.StepCount;
      if (this.Path.Steps.Length < totalStepCount)
        Array.Resize<AstarStep>(ref this.Path.Steps, totalStepCount);
      if (this.battleUnitInfoPerTile.Data.Length < totalStepCount)
        Array.Resize<BattleReportUnitInfo>(ref this.battleUnitInfoPerTile.Data, totalStepCount);
      Array.Copy((Array) inputPath.Steps, firstStepIndex, (Array) this.Path.Steps, this.Path.StepCount, inputPath.StepCount - firstStepIndex);
      Array.Copy((Array) battleUnitInfoPerTile.Data, firstStepIndex, (Array) this.battleUnitInfoPerTile.Data, this.battleUnitInfoPerTile.Length, battleUnitInfoPerTile.Length - firstStepIndex);
      this.Path.StepCount = totalStepCount;
      this.battleUnitInfoPerTile.Length = totalStepCount;
      // Switches the running move to the merged path, starting at step 0.
      this.PresentationUnit.ChangeMoveTiles(ref this.Path, 0);
    }
    else
    {
      // Otherwise the move restarts from a fresh copy of the input.
      inputPath.CopyTo(ref this.Path);
      battleUnitInfoPerTile.CopyTo(this.battleUnitInfoPerTile);
      this.CurrentPathIndex = 0;
      // If the path does not begin on the current tile, that tile is added at the front along with
      // the current report state. This keeps step i matched with entry i, since each reached tile
      // increments the index before reading.
      if ((int) this.Path.Steps[0].TileIndex != (int) this.TileIndex)
      {
        this.Path.AddFront(this.TileIndex, (FixedPoint) 0, 1, default (TransitionFlags), (DestinationFlags) 3);
        this.battleUnitInfoPerTile.Insert(0, ref this.battleUnitInfo);
      }
      this.PresentationUnit.DoMoveAlongTiles(ref this.Path, 0, new UnitActionComplete(this.OnMoveAlongTilesCompleted));
    }
  }

  /// <summary>
  /// Only units that are safe play this. The trigger value is 10 or 9, depending on the
  /// definition's disciplined variation, and it reaches only pawns whose animation capabilities
  /// include bit 131072.
  /// </summary>
  public void TriggerEndDeploymentChoreography(PresentationUnit presentationUnit)
  {
    if (!this.PresentationUnit.IsSafe)
      return;
    int triggerValue = this.PresentationUnit.PresentationUnitDefinition.CoordinationValues.UseDisciplinedVariation ? 10 : 9;
    int count = this.PresentationUnit.Pawns.Count;
    for (int index = 0; index < count; ++index)
    {
      PresentationPawn pawn = this.PresentationUnit.Pawns[index];
      if (((uint) pawn.AnimationCapabilitiesAny & 131072U) > 0U)
        pawn.IdleAltFSM.ForceTriggerWithUnitDelay(triggerValue);
    }
  }

  /// <summary>
  /// Stores the completion callback and the path, starting on the current tile, then waits until
  /// the unit is not moving before starting the walk.
  /// </summary>
  public void DoStartReturnToArmy(
    ref AStarResults path,
    ListOfStruct<BattleReportUnitInfo> battleUnitInfoPerTile,
    UnitActionComplete onReturnToArmyCompleted)
  {
    this.doReturnToArmy_UponCompletion = onReturnToArmyCompleted;
    this.Path.Clear();
    this.battleUnitInfoPerTile.Clear();
    path.CopyTo(ref this.Path);
    battleUnitInfoPerTile.CopyTo(this.battleUnitInfoPerTile);
    this.CurrentPathIndex = 0;
    if ((int) this.Path.Steps[0].TileIndex != (int) this.TileIndex)
    {
      this.Path.AddFront(this.TileIndex, (FixedPoint) 0, 1, default (TransitionFlags), (DestinationFlags) 3);
      this.battleUnitInfoPerTile.Insert(0, ref this.battleUnitInfo);
    }
    this.waitForNoMovement_UponCompletion = new UnitActionComplete(this.OnReadyToReturnToArmy);
    // Checks at once, so the walk starts right away if the unit is already idle; otherwise
    // OnUpdate keeps checking.
    this.UpdateWaitForNoMovement();
  }

  /// <summary>
  /// Works out the pawns each side loses, parks both report states under the order and plays the
  /// fight sequence. It logs an error and does nothing if the defender cannot be found.
  /// </summary>
  public void AttackUnit(
    ref BattleReportUnitInfo attackerUnitInfo,
    ref BattleReportUnitInfo defenderUnitInfo,
    WorldPosition fromPosition,
    int battleOrderIndex)
  {
    PresentationBattleUnit unit;
    if (!this.PresentationBattle.TryGetBattleUnit(defenderUnitInfo.BattleUnitGuid, out unit) || (UnityEngine.Object) unit == (UnityEngine.Object) null)
    {
      Diagnostics.LogError("Attack Unit: Invalid defender guid {0}.", (object) defenderUnitInfo.BattleUnitGuid);
    }
    else
    {
      FixedPoint attackerHealthRatio = attackerUnitInfo.HealthRatio;
      FixedPoint defenderHealthRatio = defenderUnitInfo.HealthRatio;
      // The health before the hit is the current health plus the damage taken. For example, 0.4 +
      // 0.2 gives 0.6, and pawns are removed for the drop from 0.6 to 0.4.
      FixedPoint attackerPreviousHealthRatio = attackerHealthRatio + attackerUnitInfo.AttackDamage;
      FixedPoint defenderPreviousHealthRatio = defenderHealthRatio + defenderUnitInfo.AttackDamage;
      int attackerPawnsCountToKill = this.PresentationUnit.GetPawnsCountToKill(attackerPreviousHealthRatio, attackerHealthRatio);
      int defenderPawnsCountToKill = unit.PresentationUnit.GetPawnsCountToKill(defenderPreviousHealthRatio, defenderHealthRatio);
      // A melee attacker striking from another tile turns to face the defender instead of a fixed
      // position.
      if (!this.IsRangedUnit() && this.WorldPosition != fromPosition)
      {
        this.PresentationUnit.EnemyToFace = unit.PresentationUnit;
        this.PresentationUnit.PositionToFace = WorldPosition.Invalid;
      }
      // Both report states are only parked under the order index here. The current state and the
      // events stay unchanged until the order unlocks them.
      this.SetBattleUnitInfo(ref attackerUnitInfo, battleOrderIndex);
      unit.SetBattleUnitInfo(ref defenderUnitInfo, battleOrderIndex);
      FightSequence fightSequence = new FightSequence(this, attackerPawnsCountToKill, unit, defenderPawnsCountToKill, false, fromPosition);
      fightSequence.BattleOrderIndex = battleOrderIndex;
      Presentation.PresentationChoreographyController.DoPlayUnitFightSequence(ref fightSequence);
      // A side whose health reaches zero or below is flagged for destruction. The immediate check
      // returns while its pawns remain, and OnUpdate finishes the job later.
      if (attackerHealthRatio <= 0f)
      {
        this.doDestroyAfterFight = true;
        this.UpdateDestroyAfterFight();
      }
      if (defenderHealthRatio <= 0f)
      {
        unit.doDestroyAfterFight = true;
        unit.UpdateDestroyAfterFight();
      }
    }
  }

  /// <summary>
  /// Parks the attacker's report state under the order and plays a fight sequence aimed at the
  /// district's tile.
  /// </summary>
  public void AttackDistrict(
    ref BattleReportUnitInfo attackerUnitInfo,
    WorldPosition targetDistrictPosition,
    WorldPosition fromPosition,
    int battleOrderIndex)
  {
    this.SetBattleUnitInfo(ref attackerUnitInfo, battleOrderIndex);
    FightSequence fightSequence = new FightSequence(this, targetDistrictPosition);
    fightSequence.BattleOrderIndex = battleOrderIndex;
    Presentation.PresentationChoreographyController.DoPlayUnitFightSequence(ref fightSequence);
  }

  /// <summary>
  /// Clears the fight links and resets every pawn's fight animation state. Then the completion
  /// callback runs, either at once or after the unit re-forms.
  /// </summary>
  public void DoOnFightEnded(PresentationBattleUnit otherBattleUnit, UnitActionComplete uponCompletion = null)
  {
    // The role is read before it is reset, because the re-forming choice below depends on it.
    ChoreographyRoleType choreographyRole = this.ChoreographyRole;
    this.ChoreographyRole = ChoreographyRoleType.None;
    this.TargetedByUnit = (PresentationBattleUnit) null;
    this.TargetUnit = (PresentationBattleUnit) null;
    this.FightData = (PresentationUnitsFightData) null;
    if (this.PresentationUnit?.Pawns != null)
    {
      // The opponent counts as gone when it is null, has no PresentationUnit, or has no pawns
      // left.
      bool isOtherUnitGone = (otherBattleUnit != null ? otherBattleUnit.PresentationUnit : (PresentationUnit) null) == null || otherBattleUnit.PresentationUnit.Pawns.Count == 0;
      int count = this.PresentationUnit.Pawns.Count;
      for (int index = 0; index < count; ++index)
      {
        PresentationPawn pawn = this.PresentationUnit.Pawns[index];
        pawn.SetCurrentFightSequence(FightType.None);
        pawn.ApplyAnimationSpeedMultiplier(1f);
        pawn.SetProtectAnimation(ProtectAnimationType.None);
        pawn.UpdateAnimationMetaState();
        pawn.StopRotation(PawnRotationType.LookAtPawn);
        Presentation.PresentationChoreographyController.RangedFightSequencesByPawn.Remove(pawn);
      }
      // A defender left without an opponent re-forms onto its dummies, and the caller's callback
      // is held until that completes.
      if (choreographyRole == ChoreographyRoleType.Defender & isOtherUnitGone)
      {
        this.onNeighbourChangedCompleted = uponCompletion;
        this.PresentationUnit.DoOnNeighbourChanged(null, true, FormationMoveBehaviour.MoveToDummy, null, null, new UnitActionComplete(this.OnNeighbourChangedCompleted));
        return;
      }
    }
    // Runs at once in all other cases, including when there is no PresentationUnit, in which case
    // the callback receives null.
    uponCompletion?.Invoke(this.PresentationUnit);
  }

  /// <summary>
  /// Locks every pawn's movement, then lets UpdateCoordinatePawnsAttackMovement release them once
  /// the pawns with a choreography role are fighting.
  /// </summary>
  public void DoCoordinatePawnsAttackMovement(UnitActionComplete uponCompletion = null)
  {
    int count = this.PresentationUnit.Pawns.Count;
    for (int index = 0; index < count; ++index)
      this.PresentationUnit.Pawns[index].SetMovementLockStatus(PresentationPawn.MovementLockType.Locked);
    this.doCoordinatePawnsAttackMovement = true;
    this.doCoordinatePawnsAttackMovement_UponCompletion = uponCompletion;
    this.UpdateCoordinatePawnsAttackMovement();
  }

  /// <summary>
  /// Does nothing when the hover state is unchanged. Only a live unit sets itself as hovered;
  /// otherwise the shared hovered holder is cleared.
  /// </summary>
  public void DisplayHoveredFeedback(bool on)
  {
    if (on == this.PresentationEntityFeedback.Hovered)
      return;
    if (on && this.battleUnitInfo.BattleUnitState == Cyrotor.Mercury.Simulation.BattleUnitState.Alive)
      Presentation.PresentationCursorController.PresentationUnitFeedbackHolderManager.SetHoveredByCursor((PresentationUnitHolder) this);
    else
      Presentation.PresentationCursorController.PresentationUnitFeedbackHolderManager.SetHoveredByCursor(null);
  }

  public override bool IsRangedUnit() => this.battleUnitInfo.IsRangedUnit;

  public override bool IsImmobileUnit()
  {
    // Immobility does not apply during deployment, so such units can still be placed then.
    return this.battleUnitInfo.IsImmobile && this.PresentationBattle.CurrentBattleState != PresentationBattleStatus.Deployment;
  }

  public bool IsBreachUnit() => this.battleUnitInfo.IsBreachUnit;

  public bool CanTargetUnits()
  {
    // Ability tag index 10, when set, stops this unit from targeting units.
    return !this.Definition.TagAsAbilities[10];
  }

  public void CheckPawnCountValidity()
  {
    if (this.doDestroyAfterFight || this.PresentationUnit == null)
      return;
    float healthRatio = this.GetHealthRatio();
    // The expected pawn count is the ceiling of health times DummyCount. For example, 0.55 × 12 =
    // 6.6, which rounds up to 7. A mismatch is only logged, and the check is skipped once the unit
    // is flagged for destruction.
    int calculatedPawnCount = Mathf.CeilToInt(healthRatio * (float) this.PresentationUnit.Formation.DummyCount);
    if (calculatedPawnCount == this.PresentationUnit.Pawns.Count)
      return;
    Diagnostics.LogError(string.Format("Invalid pawn count. Unit='{0}' (dummyCount={1}, Pawns.Count={2} / calculated={3}, healthRatio={4}, fixedPointHealthRatio={5}).", (object) this.name, (object) this.PresentationUnit.Formation.DummyCount, (object) this.PresentationUnit.Pawns.Count, (object) calculatedPawnCount, (object) healthRatio, (object) this.battleUnitInfo.HealthRatio));
  }

  /// <summary>
  /// Called for each tile reached. It applies that tile's report entry, keeps the arena map current
  /// and raises PositionChanged.
  /// </summary>
  public override void OnPresentationUnitTileReached(
    int oldTileIndex,
    int newTileIndex,
    bool isLastTile)
  {
    // The index is incremented first, so the entry read belongs to the step just reached and never
    // to step 0.
    ++this.CurrentPathIndex;
    BattleReportUnitInfo data = this.battleUnitInfoPerTile.Data[this.CurrentPathIndex];
    bool isHealthChanged = (float) data.HealthRatio != this.GetHealthRatio();
    bool isMoveOrder = false;
    int index = this.PeekBattleOrderIndex();
    if (index > 0)
      isMoveOrder = Snapshots.BattleReportSnapshot.PresentationData.BattleOrderInfo.Data[index].BattleOrderType == BattleOrderType.Move;
    // Full data is applied only when health changed during a Move order or the turn ends here.
    // Otherwise only the positional and descriptive fields are copied.
    if (isMoveOrder & isHealthChanged || data.IsTurnFinished)
    {
      this.SetBattleUnitInfo(ref data);
      this.PresentationUnit.UpdatePawnsCount();
      this.UpdatePawnsVisibility();
      if ((double) this.GetHealthRatio() <= 0.0)
        this.doDestroyAfterFight = true;
      // Marks a UI sync point so the UI shows the new health or turn state at this tile.
      Presentation.PresentationChoreographyController.OnUISynchronizationPointReached(SimulationEntityGUID.Zero, (SimulationEntityGUID) this.SimulationEntityGuid);
    }
    else
      this.SetBattleUnitInfoFromTile(ref data);
    base.OnPresentationUnitTileReached(oldTileIndex, newTileIndex, isLastTile);
    WorldPosition oldPosition = new WorldPosition(oldTileIndex);
    WorldPosition newPosition = new WorldPosition(newTileIndex);
    Action<WorldPosition, WorldPosition, bool> positionChanged = this.PositionChanged;
    if (positionChanged != null)
      positionChanged(oldPosition, newPosition, isLastTile);
    PresentationBattleUnit unitAt;
    // The old tile is cleared only if this unit still holds it. The new tile is taken only on the
    // last step, so tiles passed through are never claimed.
    if (this.PresentationBattle.Arena.TryGetUnitAt(oldPosition, out unitAt) && (UnityEngine.Object) unitAt == (UnityEngine.Object) this)
      this.PresentationBattle.Arena.SetUnitAt(oldPosition, (PresentationBattleUnit) null);
    if (isLastTile)
      this.PresentationBattle.Arena.SetUnitAt(newPosition, this);
    this.UpdatePawnsVisibility();
  }

  /// <summary>
  /// Ignores an index that is already queued. Otherwise it stamps the report data with the index
  /// just added, not with the queue front, and announces the change.
  /// </summary>
  internal void EnqueueBattleOrderIndex(int battleOrderIndex)
  {
    if (this.battleOrderIndexes.Contains(battleOrderIndex))
      return;
    this.battleOrderIndexes.Enqueue(battleOrderIndex);
    this.battleUnitInfo.LockedByBattleOrderIndex = battleOrderIndex;
    this.OnBattleUnitInfoChanged();
  }

  /// <summary>
  /// Returns -1 when the queue is empty. Callers treat any value of zero or below as no order.
  /// </summary>
  internal int PeekBattleOrderIndex() => this.battleOrderIndexes.Count != 0 ? this.battleOrderIndexes.Peek() : -1;

  internal int DequeueBattleOrderIndex()
  {
    return this.battleOrderIndexes.Count != 0 ? this.battleOrderIndexes.Dequeue() : -1;
  }

  /// <summary>
  /// Moves first and then applies the data, because the teleport's StopMovement clears the per-tile
  /// entries.
  /// </summary>
  internal void TeleportToPosition(ref BattleReportUnitInfo unitInfo)
  {
    this.TeleportToPosition(unitInfo.WorldPosition);
    this.SetBattleUnitInfo(ref unitInfo);
  }

  /// <summary>
  /// Stops any path, moves the unit, raises PositionChanged as final, and moves its arena slot. It
  /// then reloads pawns for land or water if that changed, or otherwise lets the pawns snap into
  /// place.
  /// </summary>
  internal void TeleportToPosition(WorldPosition newPosition)
  {
    WorldPosition worldPosition = this.WorldPosition;
    this.StopMovement();
    this.UpdatePosition(newPosition);
    Action<WorldPosition, WorldPosition, bool> positionChanged = this.PositionChanged;
    if (positionChanged != null)
      positionChanged(worldPosition, newPosition, true);
    PresentationBattleUnit unitAt;
    if (this.PresentationBattle.Arena.TryGetUnitAt(worldPosition, out unitAt) && (UnityEngine.Object) unitAt == (UnityEngine.Object) this)
      this.PresentationBattle.Arena.SetUnitAt(worldPosition, (PresentationBattleUnit) null);
    this.PresentationBattle.Arena.SetUnitAt(newPosition, this);
    if (this.PresentationUnit == null)
      return;
    bool isNaval = Presentation.PresentationWorldController.IsPositionInWater(newPosition);
    if (isNaval != this.PresentationUnit.IsNaval)
      this.PresentationUnit.UpdatePawns(isNaval);
    else
      this.PresentationUnit.OnTeleportation();
  }

  /// <summary>
  /// Works out whether the unit is shown and in which visual state, then applies it. It does
  /// nothing until the pawns are loaded and the visibility controller exists.
  /// </summary>
  internal void UpdatePawnsVisibility()
  {
    if (this.PresentationUnit == null || !this.PresentationUnit.IsLoaded || (UnityEngine.Object) Presentation.PresentationVisibilityController == (UnityEngine.Object) null)
      return;
    int empireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
    bool isLocalEmpire = this.EmpireIndex == empireIndex;
    // The local empire always sees its own units. Other units need a visible tile, and before
    // state 5 they are hidden outright.
    bool isVisible = isLocalEmpire || Presentation.PresentationVisibilityController.IsTileVisible(this.WorldPosition);
    if ((int) this.PresentationBattle.CurrentBattleState < 5 && !isLocalEmpire)
      isVisible = false;
    PresentationVisualStatus status = PresentationVisualStatus.Standard;
    if (this.PresentationBattle.CurrentBattleState == PresentationBattleStatus.Deployment)
      status = PresentationVisualStatus.Deployment;
    // The reinforcing state takes precedence over the deployment state.
    if (this.battleUnitInfo.BattleUnitState == Cyrotor.Mercury.Simulation.BattleUnitState.Reinforcing)
      status = PresentationVisualStatus.ReinforcementStandby;
    PresentationVisualStatus visualStatus = isVisible ? status : PresentationVisualStatus.Hidden;
    // After state 5, a stealth unit of another empire stays hidden until its tile is detected. The
    // reveal sound plays when such a unit switches from hidden to visible.
    if ((int) this.PresentationBattle.CurrentBattleState > 5)
    {
      bool isDetected = Presentation.PresentationVisibilityController.IsTileDetected(this.WorldPosition);
      if (this.battleUnitInfo.IsStealth && !isLocalEmpire && !isDetected)
      {
        visualStatus = PresentationVisualStatus.Hidden;
        isVisible = false;
      }
      if (!this.PresentationUnit.IsVisible && isVisible && this.battleUnitInfo.IsStealth && !isLocalEmpire & isDetected)
        this.PlayStealthRevealSound();
    }
    this.PresentationUnit.SetVisualStatus(visualStatus);
  }

  /// <summary>
  /// Polls the deferred actions each frame in a fixed order: wait for no movement, then destroy
  /// after fight, then coordinate attack movement.
  /// </summary>
  internal override void OnUpdate()
  {
    base.OnUpdate();
    this.UpdateWaitForNoMovement();
    this.UpdateDestroyAfterFight();
    this.UpdateCoordinatePawnsAttackMovement();
    if (this.doReturnToArmy_UponCompletion == null)
      return;
    PresentationUnit presentationUnit = this.PresentationUnit;
    // During a return to the army, the unit is hidden once its movement reaches the Finalize
    // state.
    if (presentationUnit == null || presentationUnit.MoveAlongTilesState != PresentationUnit.MoveAlongPathState.Finalize || !this.PresentationUnit.IsVisible)
      return;
    this.PresentationUnit.SetVisualStatus(PresentationVisualStatus.Hidden);
  }

  protected void OnDestroy()
  {
    if ((UnityEngine.Object) Presentation.PresentationVisibilityController != (UnityEngine.Object) null)
      Presentation.PresentationVisibilityController.PresentationBattleUnitVisibilityDataChanged -= new Action(this.OnVisibilityDataChanged);
    if (!((UnityEngine.Object) Presentation.PresentationBattleReportController != (UnityEngine.Object) null))
      return;
    Presentation.PresentationBattleReportController.LocalEmpireChange -= new Action<int>(this.OnLocalEmpireChanged);
  }

  protected override IEnumerator Start()
  {
    // Subscriptions are made only after the base Start has finished and the visibility controller
    // exists. OnDestroy removes them, checking first that each controller still exists.
    yield return base.Start();
    while ((UnityEngine.Object) Presentation.PresentationVisibilityController == (UnityEngine.Object) null)
      yield return null;
    Presentation.PresentationVisibilityController.PresentationBattleUnitVisibilityDataChanged += new Action(this.OnVisibilityDataChanged);
    Presentation.PresentationBattleReportController.LocalEmpireChange += new Action<int>(this.OnLocalEmpireChanged);
    // Applies visibility at once, rather than waiting for the first change event.
    this.OnVisibilityDataChanged();
  }

  /// <summary>
  /// Copies only the position, naming, speed and type fields. Health, unit state and the order lock
  /// are left unchanged.
  /// </summary>
  private void SetBattleUnitInfoFromTile(ref BattleReportUnitInfo infoFromTile)
  {
    ref BattleReportUnitInfo unitInfo = ref this.battleUnitInfo;
    unitInfo.WorldPosition = infoFromTile.WorldPosition;
    unitInfo.UnstackWorldPosition = infoFromTile.UnstackWorldPosition;
    unitInfo.EntityName = infoFromTile.EntityName;
    unitInfo.BattleEntityDefinitionName = infoFromTile.BattleEntityDefinitionName;
    unitInfo.UnitDefinitionName = infoFromTile.UnitDefinitionName;
    unitInfo.UnitNavalTransportDefinitionName = infoFromTile.UnitNavalTransportDefinitionName;
    unitInfo.VisualAffinityName = infoFromTile.VisualAffinityName;
    unitInfo.LeaderPriority = infoFromTile.LeaderPriority;
    unitInfo.StatusSummary = infoFromTile.StatusSummary;
    unitInfo.LandSpeed = infoFromTile.LandSpeed;
    unitInfo.NavalSpeed = infoFromTile.NavalSpeed;
    unitInfo.MovementRatio = infoFromTile.MovementRatio;
    unitInfo.AtSea = infoFromTile.AtSea;
    unitInfo.IsRangedUnit = infoFromTile.IsRangedUnit;
    this.OnBattleUnitInfoChanged();
  }

  /// <summary>
  /// Pushes the state to the participant matching the army guid, when one is found, and then raises
  /// BattleUnitInfoChanged.
  /// </summary>
  private void OnBattleUnitInfoChanged()
  {
    PresentationParticipant presentationParticipant;
    if (this.PresentationBattle != null && this.PresentationBattle.TryGetParticipant(this.battleUnitInfo.ArmyGuid, out presentationParticipant))
      presentationParticipant.UpdateBattleUnitInfo(ref this.battleUnitInfo);
    Action battleUnitInfoChanged = this.BattleUnitInfoChanged;
    if (battleUnitInfoChanged == null)
      return;
    battleUnitInfoChanged();
  }

  /// <summary>
  /// Before state 5, repositions the unit for the new viewer. The local empire's units go to their
  /// reported position; other units go to the unstack position if it is valid and otherwise stay
  /// where they are.
  /// </summary>
  private void OnLocalEmpireChanged(int newLocalEmpireIndex)
  {
    int locallyOwnedEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
    bool isLocalEmpire = this.EmpireIndex == locallyOwnedEmpireIndex;
    if ((int) this.PresentationBattle.CurrentBattleState >= 5)
      return;
    WorldPosition oldPosition = this.WorldPosition;
    WorldPosition newPosition = this.WorldPosition;
    if (isLocalEmpire)
      newPosition = this.battleUnitInfo.WorldPosition;
    else if (this.battleUnitInfo.UnstackWorldPosition.IsWorldPositionValid())
      newPosition = this.battleUnitInfo.UnstackWorldPosition;
    if (!(newPosition != oldPosition))
      return;
    this.TeleportToPosition(newPosition);
    this.UpdatePawnsVisibility();
  }

  private void OnVisibilityDataChanged() => this.UpdatePawnsVisibility();

  /// <summary>
  /// Forwards the re-form completion to the callback stored in DoOnFightEnded, then clears it so it
  /// runs only once.
  /// </summary>
  private void OnNeighbourChangedCompleted(PresentationUnit unit)
  {
    if (this.onNeighbourChangedCompleted == null)
      return;
    this.onNeighbourChangedCompleted(unit);
    this.onNeighbourChangedCompleted = (UnitActionComplete) null;
  }

  /// <summary>
  /// Clears the path and per-tile data before stopping the pawns, so a later tile-reached call
  /// cannot read stale entries.
  /// </summary>
  private void StopMovement()
  {
    this.CurrentPathIndex = 0;
    this.Path.Clear();
    this.battleUnitInfoPerTile.Clear();
    if (this.PresentationUnit == null)
      return;
    this.PresentationUnit.StopMovement();
  }

  /// <summary>
  /// Ends the unit's order only when the front order is a Move. It dequeues that order so the next
  /// one becomes the lock.
  /// </summary>
  private void OnMoveAlongTilesCompleted(PresentationUnit presentationUnit)
  {
    int index = this.PeekBattleOrderIndex();
    if (index <= 0 || Snapshots.BattleReportSnapshot.PresentationData.BattleOrderInfo.Data[index].BattleOrderType != BattleOrderType.Move)
      return;
    this.DequeueBattleOrderIndex();
    this.PresentationBattle.OnBattleOrderEnded(index);
  }

  private void UpdateWaitForNoMovement()
  {
    // Waits until the move state is None. The callback is cleared before it is invoked, so the
    // callback can set a new one.
    if (this.waitForNoMovement_UponCompletion == null || this.PresentationUnit == null || this.PresentationUnit.MoveAlongTilesState != PresentationUnit.MoveAlongPathState.None)
      return;
    UnitActionComplete uponCompletion = this.waitForNoMovement_UponCompletion;
    this.waitForNoMovement_UponCompletion = (UnitActionComplete) null;
    uponCompletion(this.PresentationUnit);
  }

  private void OnReadyToReturnToArmy(PresentationUnit unit)
  {
    // Starts walking the stored return path from its first step.
    this.PresentationUnit.DoMoveAlongTiles(ref this.Path, 0, new UnitActionComplete(this.OnReturnToArmyCompleted));
  }

  private void OnReturnToArmyCompleted(PresentationUnit unit)
  {
    // Resets the pawns' animation state, then runs the stored return callback once.
    this.PresentationUnit.DoSetPawnAnimationMetaState(true, true, (UnitActionComplete) null);
    if (this.doReturnToArmy_UponCompletion == null)
      return;
    UnitActionComplete returnToArmyUponCompletion = this.doReturnToArmy_UponCompletion;
    this.doReturnToArmy_UponCompletion = (UnitActionComplete) null;
    returnToArmyUponCompletion(this.PresentationUnit);
  }

  private void UpdateDestroyAfterFight()
  {
    if (!this.doDestroyAfterFight)
      return;
    // Keeps waiting while pawns remain or any pawn is still fighting. A missing PresentationUnit
    // lets destruction go ahead.
    if (this.PresentationUnit != null && (this.PresentationUnit.Pawns.Count != 0 || this.PresentationUnit.IsAnyPawnFighting()))
      return;
    // Removes the unit from the battle, releases it, and backs the cursor out if the cursor was on
    // this unit.
    this.PresentationBattle?.AllUnits.Remove(this);
    this.Release();
    BattleUnitCursor battleUnitCursor = Presentation.PresentationCursorController.CurrentCursor as BattleUnitCursor;
    if (battleUnitCursor == null || !((UnityEngine.Object) battleUnitCursor.BattleUnit == (UnityEngine.Object) this))
      return;
    battleUnitCursor.Back();
  }

  private void UpdateCoordinatePawnsAttackMovement()
  {
    if (!this.doCoordinatePawnsAttackMovement)
      return;
    // Nothing happens until the fight data lists pawn pairs.
    if (this.FightData == null || this.FightData.PawnPairs == null || this.FightData.PawnPairs.Count == 0)
      return;
    int count = this.PresentationUnit.Pawns.Count;
    for (int index = 0; index < count; ++index)
    {
      PresentationPawn pawn = this.PresentationUnit.Pawns[index];
      // Waits while any locked pawn that has a choreography role is not yet fighting.
      if (pawn.MovementLock == PresentationPawn.MovementLockType.Locked && pawn.ChoreographyRole != ChoreographyRoleType.None && !pawn.IsFighting)
        return;
    }
    // Unlocks every pawn, runs the completion callback once and clears the flag, so the polling
    // stops.
    for (int index = 0; index < count; ++index)
      this.PresentationUnit.Pawns[index].SetMovementLockStatus(PresentationPawn.MovementLockType.None);
    if (this.doCoordinatePawnsAttackMovement_UponCompletion != null)
    {
      this.doCoordinatePawnsAttackMovement_UponCompletion.Invoke(this.PresentationUnit);
      this.doCoordinatePawnsAttackMovement_UponCompletion = (UnitActionComplete) null;
    }
    this.doCoordinatePawnsAttackMovement = false;
  }
}
}

/*
 * Replays a battle report's ordered actions as on-screen battle presentation. Synchronize walks
 * the report from CurrentActionIndex + 1 onward, and ExecuteAction hands each action to a handler
 * and then to that action's children. The handlers update contenders, participants, battle units,
 * districts, capture points and tile feedbacks. OnUpdate runs every frame and advances the work
 * that handlers defer: army unit hand-overs, unstack waits, budgeted pawn-asset loading and unit
 * creation, plus a forced action delay. Synchronize holds back later actions while that work, or
 * blocking unit actions, is still pending. CurrentBattleState is often compared by ordinal, so the
 * declared order of PresentationBattleStatus matters, and a stall of 20 seconds without progress
 * makes Reload clear everything and request the battle again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Graphics;
using Cyrotor.Hexagon;
using Cyrotor.Mercury.AI;
using static Cyrotor.Mercury.Automation.Operations;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Presentation;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Fx.HgFx;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Serialization;
using HighPerformanceCounter = Cyrotor.HighPerformanceCounter;

namespace Cyrotor.Mercury.Presentation
{
  /// <summary>
  /// Holds the presentation state of one battle. The constructor subscribes to LocalEmpireChange
  /// and only Destroy unsubscribes, so an instance that is never destroyed stays reachable from
  /// that event.
  /// </summary>
  public class PresentationBattle
  {
    /// <summary>
    /// A delayed callback queued by DoWaitUnstack. UpdateDoWaitUnstack counts Delay down by frame
    /// time and calls UponCompletion with EmpireIndex once the delay reaches zero or less.
    /// </summary>
    private struct WaitUnstackData
    {
      public int EmpireIndex;

      /// <summary>
      /// Seconds left to wait. UpdateDoWaitUnstack subtracts UnityEngine.Time.deltaTime from it
      /// once per OnUpdate.
      /// </summary>
      public float Delay;

      public Action<int> UponCompletion;

      public WaitUnstackData(int empireIndex, float delay, Action<int> uponCompletion = null)
      {
        this.EmpireIndex = empireIndex;
        this.Delay = delay;
        this.UponCompletion = uponCompletion;
      }
    }

    /// <summary>
    /// A request to hand an army's existing presentation unit over to a battle unit. It stays
    /// queued until the army is loaded, ready and not moving along tiles; see
    /// UpdateDoSwapPresentationUnitOwner.
    /// </summary>
    private struct SwapUnitOwnerData
    {
      public PresentationBattleUnit BattleUnit;

      public PresentationArmy Army;

      /// <summary>
      /// Called with null after the entry leaves the queue, whether or not the swap itself ran
      /// because of the battle state.
      /// </summary>
      public UnitActionComplete UponCompletion;

      public SwapUnitOwnerData(PresentationBattleUnit battleUnit, PresentationArmy army, UnitActionComplete uponCompletion = null)
      {
        this.BattleUnit = battleUnit;
        this.Army = army;
        this.UponCompletion = uponCompletion;
      }
    }

    /// <summary>
    /// Tracks pawn asset loading for one unit before deployment. UpdateAsyncPawnDefinitionsToLoad
    /// goes through PawnDefinitions in order and runs at most one loading coroutine per entry at a
    /// time.
    /// </summary>
    private struct PawnDefinitionsToLoad
    {
      public PresentationPawnDefinition[] PawnDefinitions;

      public BattleReportUnitInfo UnitInfo;

      public BattleGroupRoleType BattleGroupRole;

      /// <summary>
      /// The coroutine loading the definition at CurrentPawnDefinitionIndex, or null while none has
      /// been started for that definition.
      /// </summary>
      public PresentationCoroutine Coroutine;

      /// <summary>
      /// Index of the next definition to check. The entry is complete and removed when this index
      /// equals PawnDefinitions.Length.
      /// </summary>
      public int CurrentPawnDefinitionIndex;

      public PawnDefinitionsToLoad(PresentationPawnDefinition[] pawnDefinitions, ref BattleReportUnitInfo unitInfo, BattleGroupRoleType battleGroupRole)
      {
        this.PawnDefinitions = pawnDefinitions;
        this.UnitInfo = unitInfo;
        this.BattleGroupRole = battleGroupRole;
        this.Coroutine = null;
        this.CurrentPawnDefinitionIndex = 0;
      }
    }

    /// <summary>
    /// One battle unit queued by CreateBattleUnitsFromArmyAsync for creation spread over frames.
    /// The two indices point into Contenders and into
    /// asyncUnitCreationBattleReportAction.BattleUnitInfo instead of holding the data themselves.
    /// </summary>
    private struct BattleUnitAsyncCreationInfo
    {
      public int ContenderIndex;

      public int BattleReportUnitInfoIndex;

      public PresentationArmy Army;

      public bool IsFromLocalEmpire;

      /// <summary>
      /// Set on at most one entry per queued action: the first unit whose definition name matches
      /// the army's current presentation unit. That unit takes over the army's pawns instead of
      /// building new ones.
      /// </summary>
      public bool UseArmyUnit;

      public BattleUnitAsyncCreationInfo(int contenderIndex, int battleReportUnitInfoIndex, PresentationArmy army, bool isFromLocalEmpire, bool useArmyUnit)
      {
        this.ContenderIndex = contenderIndex;
        this.BattleReportUnitInfoIndex = battleReportUnitInfoIndex;
        this.Army = army;
        this.IsFromLocalEmpire = isFromLocalEmpire;
        this.UseArmyUnit = useArmyUnit;
      }
    }

    /// <summary>
    /// State of one reinforcement marker. Entries live in tileFeedbacks at the same index as their
    /// tile in tileIndexPerTileFeedback and their flag in stillValidPerTileFeedback.
    /// </summary>
    private struct BattleReinforceTileFeedback
    {
      /// <summary>
      /// Handle returned by StartFeedback. A value above zero means a feedback is playing, and -1
      /// marks an empty slot.
      /// </summary>
      public int FeedbackId;

      /// <summary>
      /// IsLocked is the state wanted by the current refresh and WasLocked the state the playing
      /// feedback shows. When they differ, the third pass of RefreshParticipantFeedbacks restarts
      /// the feedback with Replace.
      /// </summary>
      public bool IsLocked;

      public bool WasLocked;

      public UnityEngine.Color Color;
    }

    /// <summary>
    /// Database key for the asset-reference request built in UpdateCapturePointsOwnerLevelBuild
    /// when capture point flags are shown.
    /// </summary>
    public static StaticString CapturePointAssetReferenceDatabaseName = new StaticString("*/CapturePoint");

    /// <summary>
    /// Set from the low 16 bits of the BattleResult action's AdditionalData. OnSiegeContinued
    /// resets it to None.
    /// </summary>
    public BattleGroupRoleType WinnerGroupRole { get; private set; }

    public BattleVictoryType VictoryType { get; set; }

    /// <summary>
    /// True strictly after Started and before ResultAcknowledge, and also in WaitForTurnBegin. The
    /// range test depends on the declared order of PresentationBattleStatus.
    /// </summary>
    public bool IsBattleStateValidForSelection
    {
      get
      {
        if (this.CurrentBattleState > PresentationBattleStatus.Started && this.CurrentBattleState < PresentationBattleStatus.ResultAcknowledge)
        {
          return true;
        }
        return this.CurrentBattleState == PresentationBattleStatus.WaitForTurnBegin;
      }
    }

    /// <summary>
    /// Every state below ResultAcknowledge can be displayed. From ResultAcknowledge upward, only
    /// WaitForTurnBegin can.
    /// </summary>
    public bool IsBattleStateValidForDisplay
    {
      get
      {
        if (this.CurrentBattleState >= PresentationBattleStatus.ResultAcknowledge)
        {
          return this.CurrentBattleState == PresentationBattleStatus.WaitForTurnBegin;
        }
        return true;
      }
    }

    /// <summary>
    /// Same as IsBattleStateValidForSelection except that the range opens at Deployment, so
    /// selecting units is refused in states between Started and Deployment.
    /// </summary>
    public bool CanSelectBattleUnits
    {
      get
      {
        if (this.CurrentBattleState >= PresentationBattleStatus.Deployment && this.CurrentBattleState < PresentationBattleStatus.ResultAcknowledge)
        {
          return true;
        }
        return this.CurrentBattleState == PresentationBattleStatus.WaitForTurnBegin;
      }
    }

    /// <summary>
    /// Zero while no battle report has been fetched.
    /// </summary>
    public int BattleActionCount
    {
      get
      {
        return this.battleReport?.BattleActionCount ?? 0;
      }
    }

    /// <summary>
    /// Finds the owning battle through the unit's entity holder. Returns null for a null unit or
    /// for one whose holder is not a PresentationBattleUnit.
    /// </summary>
    public static PresentationBattle GetBattleOfPresentationUnit(PresentationUnit presentationUnit)
    {
      PresentationBattle result = null;
      if (presentationUnit != null)
      {
        PresentationBattleUnit presentationBattleUnit = presentationUnit.PresentationEntityHolder as PresentationBattleUnit;
        if (presentationBattleUnit != null)
        {
          result = presentationBattleUnit.PresentationBattle;
        }
      }
      return result;
    }

    public event Action<PresentationBattle> ActionExecuted;

    public event Action<SimulationEntityGUID> ParticipantChanged;

    public PresentationBattle(BattleReport battleReport)
    {
      this.BattleGuid = battleReport.BattleGuid;
      // The seed combines the low 32 bits of the battle GUID with the current game turn. Clients
      // on the same turn therefore get the same random sequence for a given battle.
      this.Random = new System.Random((int)(ulong)this.BattleGuid + Snapshots.GameSnapshot.PresentationData.CurrentTurn);
      this.Attacker = battleReport.Attacker;
      this.Defender = battleReport.Defender;
      this.AttackerPosition = new WorldPosition(battleReport.AttackerTileIndex);
      this.DefenderPosition = new WorldPosition(battleReport.DefenderTileIndex);
      // Each acknowledgement order is built once here and posted again every time. The handlers
      // overwrite EmpireIndex just before posting, so a change of local empire is picked up.
      this.orderBattleRoundAcknowledge = new OrderBattleRoundAcknowledge(this.BattleGuid, Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex);
      this.orderBattleResultAcknowledge = new OrderBattleResultAcknowledge(this.BattleGuid, Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex);
      this.orderBattleDeploymentAcknowledge = new OrderBattleDeploymentAcknowledge(this.BattleGuid, Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex);
      this.orderBattleUnstackAcknowledge = new OrderBattleUnstackAcknowledge(this.BattleGuid, Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex);
      this.orderBattleUnitActionAcknowledge = new OrderBattleUnitActionAcknowledge(this.BattleGuid, Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex);
      this.terrainDebuggingService = RenderContextAccess.GetInstance<TerrainDebuggingService>();
      // Starts empty. OnBattleAreaLoaded fills it with the reported tiles.
      this.Arena.Area = new CustomWorldArea();
      this.initiatorArmy = Presentation.PresentationEntityFactoryController.GetArmy(this.Attacker.ArmyGuid);
      // Destroy removes this subscription.
      Presentation.PresentationBattleReportController.LocalEmpireChange += this.OnLocalEmpireChanged;
    }

    /// <summary>
    /// Pool of client acknowledgement orders. OnOrderCompletion puts orders back here, so repeated
    /// battle orders reuse instances instead of allocating new ones.
    /// </summary>
    private readonly Queue<OrderBattleUnitActionClientAcknowledge> freeOrderBattleUnitActionClientAcknowledge = new Queue<OrderBattleUnitActionClientAcknowledge>();

    /// <summary>
    /// Tells the sandbox that the local client has finished presenting battle order
    /// battleOrderIndex. An order is taken from the pool or created, stamped with the current local
    /// empire and the session's network identifier, then posted and tracked.
    /// </summary>
    public void OnBattleOrderEnded(int battleOrderIndex)
    {
      int empireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
      OrderBattleUnitActionClientAcknowledge orderBattleUnitActionClientAcknowledge;
      if (this.freeOrderBattleUnitActionClientAcknowledge.Count > 0)
      {
        orderBattleUnitActionClientAcknowledge = this.freeOrderBattleUnitActionClientAcknowledge.Dequeue();
      }
      else
      {
        orderBattleUnitActionClientAcknowledge = new OrderBattleUnitActionClientAcknowledge(this.BattleGuid, Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex);
      }
      orderBattleUnitActionClientAcknowledge.EmpireIndex = empireIndex;
      orderBattleUnitActionClientAcknowledge.BattleOrderIndex = battleOrderIndex;
      orderBattleUnitActionClientAcknowledge.NetworkdId = PresentationBattleController.SessionService.Session.LocalMember.NetworkIdentifier;
      SandboxManager.PostAndTrackOrder(orderBattleUnitActionClientAcknowledge).UponCompletionWithParam(this.OnOrderCompletion);
    }

    private void OnOrderCompletion(IBillet billet)
    {
      // Completed orders go back to the pool. Resetting DeltaTime makes an acknowledged order
      // count as progress, which restarts the 20-second stall window in DeltaTimeExceeded.
      OrderBattleUnitActionClientAcknowledge order = billet as OrderBattleUnitActionClientAcknowledge;
      this.freeOrderBattleUnitActionClientAcknowledge.Enqueue(order);
      this.DeltaTime = 0f;
    }

    /// <summary>
    /// Linear search of AllUnits by GUID; the first match wins, and the out value is null when
    /// nothing matches.
    /// </summary>
    public bool TryGetBattleUnit(SimulationEntityGUID battleUnitGuid, out PresentationBattleUnit battleUnit)
    {
      int count = this.AllUnits.Count;
      for (int i = 0; i < count; i++)
      {
        if (this.AllUnits[i].SimulationEntityGuid == battleUnitGuid)
        {
          battleUnit = this.AllUnits[i];
          return true;
        }
      }
      battleUnit = null;
      return false;
    }

    /// <summary>
    /// Linear search of AllParticipants by GUID; the first match wins, and the out value is null
    /// when nothing matches.
    /// </summary>
    public bool TryGetParticipant(SimulationEntityGUID participantGuid, out PresentationParticipant participant)
    {
      int count = this.AllParticipants.Count;
      for (int i = 0; i < count; i++)
      {
        if (this.AllParticipants[i].SimulationEntityGuid == participantGuid)
        {
          participant = this.AllParticipants[i];
          return true;
        }
      }
      participant = null;
      return false;
    }

    /// <summary>
    /// Rebuilds the markers shown on tiles of included participants that still hold undeployed
    /// units. Pass one marks every qualifying tile as still valid and gives a new tile a slot. Pass
    /// two stops markers on tiles that no longer qualify. Pass three starts new markers, and
    /// replaces playing ones whose locked state changed.
    /// </summary>
    public void RefreshParticipantFeedbacks()
    {
      // Only the first tileFeedbackCount flags are reset. A slot counts as valid again only if
      // pass one reaches its tile during this call.
      Array.Clear(this.stillValidPerTileFeedback, 0, this.tileFeedbackCount);
      int count = this.AllParticipants.Count;
      for (int i = 0; i < count; i++)
      {
        PresentationParticipant presentationParticipant = this.AllParticipants[i];
        if (presentationParticipant.IsIncludedInBattle && presentationParticipant.HasAnyUndeployedUnit())
        {
          WorldPosition worldPosition = presentationParticipant.WorldPosition;
          int tileIndex = worldPosition.ToTileIndex();
          if (Presentation.PresentationVisibilityController.IsTileVisible(tileIndex))
          {
            int empireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
            // Other empires' reinforcement tiles appear only once ContenderRound (by declared
            // order) is reached. The local empire sees its own tiles from the start.
            if (this.CurrentBattleState >= PresentationBattleStatus.ContenderRound || presentationParticipant.EmpireIndex == empireIndex)
            {
              bool hasDeployedUnitOnTile = false;
              // A tile is locked when the arena already holds a unit there that is in the
              // Participant state, meaning it has been deployed.
              if (this.Arena.TryGetUnitAt(worldPosition, out var unit) && unit.BattleUnitInfo.BattleUnitState == BattleUnitState.Participant)
              {
                hasDeployedUnitOnTile = true;
              }
              presentationParticipant.HasDeployedUnitOnTile = hasDeployedUnitOnTile;
              // The search covers only the live slots at the front of the array.
              int tileFeedbackIndex = Array.IndexOf(this.tileIndexPerTileFeedback, tileIndex, 0, this.tileFeedbackCount);
              if (tileFeedbackIndex < 0)
              {
                // When full, capacity doubles (5, 10, 20 and so on). The new slots are marked
                // empty: id -1, tile -1, not valid.
                if (this.tileFeedbackCount == this.tileFeedbacks.Length)
                {
                  int newCapacity = this.tileFeedbackCount * 2;
                  Array.Resize(ref this.tileFeedbacks, newCapacity);
                  Array.Resize(ref this.tileIndexPerTileFeedback, newCapacity);
                  Array.Resize(ref this.stillValidPerTileFeedback, newCapacity);
                  for (int j = this.tileFeedbackCount; j < newCapacity; j++)
                  {
                    this.tileFeedbacks[j].FeedbackId = -1;
                    this.tileIndexPerTileFeedback[j] = -1;
                    this.stillValidPerTileFeedback[j] = false;
                  }
                }
                tileFeedbackIndex = this.tileFeedbackCount;
                this.tileIndexPerTileFeedback[tileFeedbackIndex] = tileIndex;
                this.tileFeedbackCount++;
              }
              this.stillValidPerTileFeedback[tileFeedbackIndex] = true;
              // Taken by ref so the writes below change the array entry itself, not a local struct
              // copy.
              ref BattleReinforceTileFeedback tileFeedback = ref this.tileFeedbacks[tileFeedbackIndex];
              tileFeedback.IsLocked = hasDeployedUnitOnTile;
              int participantEmpireIndex = presentationParticipant.EmpireIndex;
              // The marker uses the participant empire's primary color.
              ref EmpireInfo empireInfo = ref Snapshots.GameSnapshot.PresentationData.EmpireInfo[participantEmpireIndex];
              tileFeedback.Color = empireInfo.PrimaryColor;
            }
          }
        }
      }
      // Walking backwards lets a stale slot be filled with the last live slot, which this loop has
      // already visited. No live entry is skipped or visited twice.
      for (int tileFeedbackIndex = this.tileFeedbackCount - 1; tileFeedbackIndex >= 0; tileFeedbackIndex--)
      {
        if (!this.stillValidPerTileFeedback[tileFeedbackIndex])
        {
          ref BattleReinforceTileFeedback tileFeedback = ref this.tileFeedbacks[tileFeedbackIndex];
          if (tileFeedback.FeedbackId > 0)
          {
            Presentation.PresentationTileFeedbackController.StopFeedback(ref tileFeedback.FeedbackId);
            this.tileFeedbackCount--;
            // Swap-remove: the tile and feedback of the last live slot move into the freed index,
            // and the old last slot is marked empty.
            this.tileIndexPerTileFeedback[tileFeedbackIndex] = this.tileIndexPerTileFeedback[this.tileFeedbackCount];
            this.tileFeedbacks[tileFeedbackIndex] = this.tileFeedbacks[this.tileFeedbackCount];
            this.tileIndexPerTileFeedback[this.tileFeedbackCount] = -1;
            this.tileFeedbacks[this.tileFeedbackCount].FeedbackId = -1;
          }
        }
      }
      // A slot with no playing feedback (id not above zero) starts a new one. A playing feedback
      // is restarted only when IsLocked changed, with Replace and its current id passed in.
      for (int k = 0; k < this.tileFeedbackCount; k++)
      {
        PresentationTileFeedbackController.OptionsEnum options = PresentationTileFeedbackController.OptionsEnum.None;
        ref BattleReinforceTileFeedback tileFeedback = ref this.tileFeedbacks[k];
        if (tileFeedback.FeedbackId > 0)
        {
          if (tileFeedback.IsLocked == tileFeedback.WasLocked)
          {
            continue;
          }
          options = PresentationTileFeedbackController.OptionsEnum.Replace;
        }
        // Locked tiles use the ReinforceLocked event and free tiles use ReinforceUnlocked.
        PresentationEntityLevelBuildEnums.TileFeedback eventName = (!tileFeedback.IsLocked) ? PresentationEntityLevelBuildEnums.TileFeedback.ReinforceUnlocked : PresentationEntityLevelBuildEnums.TileFeedback.ReinforceLocked;
        int position = this.tileIndexPerTileFeedback[k];
        tileFeedback.FeedbackId = Presentation.PresentationTileFeedbackController.StartFeedback(position, 0f, ref this.feedbackGroupName, eventName, tileFeedback.Color, options, tileFeedback.FeedbackId);
        tileFeedback.WasLocked = tileFeedback.IsLocked;
      }
    }

    /// <summary>
    /// Stops every live marker and empties all slots. Clear and Destroy call it during teardown.
    /// </summary>
    public void ResetParticipantFeedbacks()
    {
      for (int i = 0; i < this.tileFeedbackCount; i++)
      {
        ref BattleReinforceTileFeedback tileFeedback = ref this.tileFeedbacks[i];
        Presentation.PresentationTileFeedbackController.StopFeedback(ref tileFeedback.FeedbackId);
        tileFeedback.FeedbackId = -1;
        this.tileIndexPerTileFeedback[i] = -1;
      }
      this.tileFeedbackCount = 0;
    }

    /// <summary>
    /// Plays a one-shot feedback; the id StartFeedback returns is not kept.
    /// </summary>
    public void PlayUnitDeployedFeedback(int tileIndex)
    {
      Presentation.PresentationTileFeedbackController.StartFeedback(tileIndex, 0f, ref this.feedbackGroupName, PresentationEntityLevelBuildEnums.TileFeedback.UnitDeployed, PresentationTileFeedbackController.OptionsEnum.None, 0);
    }

    public void PlayUnitSwapFeedback(int tileIndex)
    {
      Presentation.PresentationTileFeedbackController.StartFeedback(tileIndex, 0f, ref this.feedbackGroupName, PresentationEntityLevelBuildEnums.TileFeedback.UnitSwap, PresentationTileFeedbackController.OptionsEnum.None, 0);
    }

    /// <summary>
    /// Returns the feedback id so the caller can stop or fade it. OnUnitMove keeps the lost-point
    /// feedback in flagLostFxIndex.
    /// </summary>
    public int PlayCapturePointLostFeedback(int tileIndex)
    {
      return Presentation.PresentationTileFeedbackController.StartFeedback(tileIndex, 0f, ref this.feedbackGroupName, PresentationEntityLevelBuildEnums.TileFeedback.CapturePointLost, PresentationTileFeedbackController.OptionsEnum.None, 0);
    }

    public int PlayCapturePointGainedFeedback(int tileIndex)
    {
      return Presentation.PresentationTileFeedbackController.StartFeedback(tileIndex, 0f, ref this.feedbackGroupName, PresentationEntityLevelBuildEnums.TileFeedback.CapturePointGained, PresentationTileFeedbackController.OptionsEnum.None, 0);
    }

    public void DumpWaitingAction()
    {
      this.debugWaitingAction = true;
    }

    /// <summary>
    /// Runs as many pending report actions as the current state allows. Actions are taken in index
    /// order starting after CurrentActionIndex. In parallelizable states, parallelizable actions
    /// may start while earlier work is still playing. During DeployingParticipants, actions that
    /// must wait are passed over and later ones may run first; those are tracked in
    /// alreadyExecutedActionIndexes so nothing runs twice.
    /// </summary>
    public void Synchronize()
    {
      // Nothing runs while units or pawn assets are still being created over several frames, so
      // later actions do not act on half-built units.
      if (this.asyncUnitsToCreate.Length > 0 || this.asyncPawnDefinitionsToLoad.Length > 0)
      {
        return;
      }
      // Refreshes battleReport before IsActionInProgress and the checks below. A missing report is
      // handled at the second lookup.
      Snapshots.BattleReportSnapshot.PresentationData.TryGetBattleReport(this.BattleGuid, out this.battleReport);
      bool canParallelize = this.CanStateParallelizeActions();
      bool isActionInProgress = this.IsActionInProgress(this.debugStringBuilder);
      // DeltaTimeExceeded both adds this frame's time and, once the total reaches 20 seconds,
      // reloads the battle. Only in that reload case does this return early.
      if (canParallelize && isActionInProgress && this.DeltaTimeExceeded())
      {
        return;
      }
      // A finished battle is torn down on the next call after the finishing action, not inside
      // that action's handler.
      if (this.CurrentBattleState == PresentationBattleStatus.Finished)
      {
        this.Destroy();
        return;
      }
      if (!Snapshots.BattleReportSnapshot.PresentationData.TryGetBattleReport(this.BattleGuid, out this.battleReport))
      {
        this.Destroy();
        return;
      }
      int battleActionCount = this.battleReport.BattleActionCount;
      // Indices that already ran out of order are skipped. If such an index is next in sequence,
      // CurrentActionIndex moves past it so the contiguous prefix keeps growing.
      for (int i = this.CurrentActionIndex + 1; i < battleActionCount; i++)
      {
        if (this.alreadyExecutedActionIndexes.Contains(i))
        {
          if (i == this.CurrentActionIndex + 1)
          {
            this.CurrentActionIndex++;
          }
          continue;
        }
        // In a state that cannot overlap actions, the first pending action waits for the running
        // work. The stall timer keeps counting meanwhile.
        if (isActionInProgress && !canParallelize)
        {
          this.DeltaTimeExceeded();
          break;
        }
        ref BattleReportAction battleAction = ref this.battleReport.BattleActions[i];
        bool isParallelizable = this.IsActionTypeParallelizable(ref battleAction);
        // A non-parallelizable action also waits, except during DeployingParticipants: there it is
        // left for later and the scan goes on to later actions.
        if (isActionInProgress && !isParallelizable)
        {
          if (this.CurrentBattleState == PresentationBattleStatus.DeployingParticipants)
          {
            continue;
          }
          this.DeltaTimeExceeded();
          break;
        }
        // Starting an action counts as progress and resets the stall timer.
        this.DeltaTime = 0f;
        // Example: CurrentActionIndex is 4, action 5 must wait and action 6 runs. Index 6 goes
        // into the set and the highest index becomes 6. When 5 later runs, CurrentActionIndex
        // becomes 5, and the skip branch then moves it to 6.
        if (i == this.CurrentActionIndex + 1)
        {
          this.CurrentActionIndex++;
        }
        else
        {
          this.alreadyExecutedActionIndexes.Add(i);
          this.highestAlreadyExecutedActionIndex = i;
        }
        // The move path buffer is shared by all actions and must start empty for each top-level
        // action.
        this.workingAstarResult.Clear();
        // Remembered so nested handlers, such as OnUnitMove running as a child, can tell they are
        // inside a BattleResult action.
        this.initialActionType = battleAction.Type;
        this.ExecuteAction(ref battleAction);
        this.ActionExecuted?.Invoke(this);
        // Stops as soon as an action queued async creation. Later calls resume once both queues
        // have drained.
        if (this.asyncUnitsToCreate.Length > 0 || this.asyncPawnDefinitionsToLoad.Length > 0)
        {
          break;
        }
        canParallelize = this.CanStateParallelizeActions();
        isActionInProgress = this.IsActionInProgress();
      }
      // Once the contiguous index has passed every out-of-order index, the set is no longer
      // needed. Example: with highest 6 and CurrentActionIndex 7, the set is cleared and highest
      // goes back to -1.
      if (this.highestAlreadyExecutedActionIndex > 0 && this.CurrentActionIndex > this.highestAlreadyExecutedActionIndex)
      {
        this.highestAlreadyExecutedActionIndex = -1;
        this.alreadyExecutedActionIndexes.Clear();
      }
    }

    /// <summary>
    /// True only while it is this empire's round and its contender still has idle units. When no
    /// empire is playing (-1), any valid empire index gets false.
    /// </summary>
    public bool AreUnitActionStillPossible(int empireIndex)
    {
      if (this.CurrentPlayingEmpireIndex != empireIndex)
      {
        return false;
      }
      int contenderIndex = this.GetContenderIndex(empireIndex);
      if (contenderIndex < 0)
      {
        return false;
      }
      return this.Contenders.Data[contenderIndex].GetNumberOfIdleUnits() > 0;
    }

    /// <summary>
    /// Reports whether presentation is busy with work that later blocking actions must wait for.
    /// That is a running forced delay, queued owner swaps, or, after the empire's round has ended,
    /// units or fight sequences still playing. The optional builder collects the reasons for
    /// timeout dumps, and a destroyed battle is never busy.
    /// </summary>
    public bool IsActionInProgress(StringBuilder str = null)
    {
      bool isInProgress = false;
      if (this.CurrentBattleState == PresentationBattleStatus.Destroyed)
      {
        str?.AppendFormat(" - Battle Destroyed!\n");
        return false;
      }
      if (this.DelayActionForcedTimer > 0f)
      {
        str?.AppendFormat($" - DelayActionForcedTimer = {this.DelayActionForcedTimer}.\n");
        isInProgress = true;
      }
      if (this.swapUnitOwnerDatas.Length > 0)
      {
        str?.AppendFormat($" - swapUnitOwnerDatas count = {this.swapUnitOwnerDatas.Length}.\n");
        isInProgress = true;
      }
      if (this.IsWaitingForEndOfRound && (this.CurrentBattleState == PresentationBattleStatus.ContenderRound || this.CurrentBattleState == PresentationBattleStatus.Finished) && !this.IsContenderRoundFinished())
      {
        str?.AppendFormat(" - ContenderRound not finished.\n");
        isInProgress = true;
      }
      return isInProgress;
    }

    /// <summary>
    /// Checks every unit from last to first, skipping null entries, without stopping at the first
    /// blocking one. The dump therefore lists every unit that blocks.
    /// </summary>
    public bool IsContenderRoundFinished(StringBuilder str = null)
    {
      bool isFinished = true;
      str?.AppendFormat($" - IsWaitingForEndOfRound: {this.IsWaitingForEndOfRound}.\n");
      for (int unitIndex = this.AllUnits.Count - 1; unitIndex >= 0; unitIndex--)
      {
        if (this.AllUnits[unitIndex] != null && this.AllUnits[unitIndex].IsExecutingBlockingAction(str))
        {
          isFinished = false;
        }
      }
      if (Presentation.PresentationChoreographyController.IsFightSequenceInProgress(this.BattleGuid))
      {
        str?.AppendFormat(" - FightSequenceInProgress.\n");
        isFinished = false;
      }
      return isFinished;
    }

    /// <summary>
    /// Converts the AI order interval from TimeSpan ticks (100 ns each) to seconds, adds the extra
    /// travel time and divides by the choreography speed. Example: 10,000,000 ticks is 1 s, plus 2
    /// s of travel is 3 s, and at timescale 3 the timer is set to 1 s.
    /// </summary>
    public void StartDelayActionForcedTimer(float additionalDelay = 0f)
    {
      TimeSpan timeSpan = TimeSpan.FromTicks(Cyrotor.Mercury.AI.Preferences.NumberOfTicksBeforeBattleUnitOrder);
      float delayActionInSecond = (float)timeSpan.TotalSeconds;
      delayActionInSecond += additionalDelay;
      delayActionInSecond /= this.GetChoreographyTimescale();
      this.DelayActionForcedTimer = delayActionInSecond;
    }

    /// <summary>
    /// States whose pending actions may overlap actions still playing: WaitingConfirmation through
    /// DeploymentAcknowledge by declared order, plus ResultAcknowledge.
    /// </summary>
    public bool CanStateParallelizeActions()
    {
      if (this.CurrentBattleState >= PresentationBattleStatus.WaitingConfirmation && this.CurrentBattleState <= PresentationBattleStatus.DeploymentAcknowledge)
      {
        return true;
      }
      return this.CurrentBattleState == PresentationBattleStatus.ResultAcknowledge;
    }

    /// <summary>
    /// Scans from the newest action backwards, so the latest matching index is returned. Passing
    /// Zero as entityGUID matches any entity, and -1 means no match.
    /// </summary>
    public int GetReportedActionIndex(BattleReportActionTypes type, SimulationEntityGUID entityGUID)
    {
      for (int actionIndex = this.battleReport.BattleActions.Length - 1; actionIndex >= 0; actionIndex--)
      {
        ref readonly BattleReportAction battleAction = ref this.battleReport.BattleActions[actionIndex];
        if (battleAction.Type == type && (battleAction.EntityGUID == entityGUID || entityGUID == SimulationEntityGUID.Zero))
        {
          return actionIndex;
        }
      }
      return -1;
    }

    public int GetReportedActionIndex(BattleReportActionTypes type)
    {
      return this.GetReportedActionIndex(type, SimulationEntityGUID.Zero);
    }

    /// <summary>
    /// Decides whether one action may start while others are still playing. During
    /// DeployingParticipants, a unit creation confirmation may start only when no owner swaps are
    /// queued. Otherwise, only unit creation, moves, move-and-attacks, attacks, gotos, teleports
    /// and unit action acknowledgements may overlap.
    /// </summary>
    private bool IsActionTypeParallelizable(ref BattleReportAction battleReportAction)
    {
      BattleReportActionTypes type = battleReportAction.Type;
      if (this.CurrentBattleState == PresentationBattleStatus.DeployingParticipants && type == BattleReportActionTypes.PlayerParticipantUnitCreationConfirmation)
      {
        return this.swapUnitOwnerDatas.Length == 0;
      }
      switch (type)
      {
        case BattleReportActionTypes.PlayerParticipantUnitCreation:
        case BattleReportActionTypes.BattleUnitMove:
        case BattleReportActionTypes.BattleUnitMoveAndAttack:
        case BattleReportActionTypes.BattleUnitAttack:
        case BattleReportActionTypes.BattleUnitGoto:
        case BattleReportActionTypes.BattleUnitTeleport:
        case BattleReportActionTypes.BattleUnitActionAcknowledge:
          return true;
        default:
          return false;
      }
    }

    /// <summary>
    /// Adds this frame's time to DeltaTime. At 20 seconds without progress it resets the counter
    /// and reloads the battle, unless a battle cheat is active. Other code resets DeltaTime to zero
    /// whenever something progresses.
    /// </summary>
    private bool DeltaTimeExceeded()
    {
      this.DeltaTime += UnityEngine.Time.deltaTime;
      if (this.DeltaTime >= 20f && !BattleDebug.IsAnyCheatEnabled())
      {
        this.DeltaTime = 0f;
        Diagnostics.LogWarning("Battle {0}: The current action is taking too much time. We will reload the battle.", this.BattleGuid);
        this.Reload();
        return true;
      }
      return false;
    }

    /// <summary>
    /// Returns 3 while the local empire's contender is under forced AI control. Otherwise it
    /// returns the player's setting, or 1 when there is no settings service.
    /// </summary>
    public float GetChoreographyTimescale()
    {
      if (this.useAutomatedChoreographyTimescale)
      {
        return 3f;
      }
      return PresentationBattleController.GameplaySettingsService?.ChoreographyTimescale ?? 1f;
    }

    public override string ToString()
    {
      return "PresentationBattle #" + this.BattleGuid;
    }

    /// <summary>
    /// Writes a diagnostic dump when one battle state has lasted too long. The dump holds the
    /// action list, blocking reasons and fight data, and is saved to the automation output folder,
    /// or to the temp directory when there is no automation session.
    /// </summary>
    public void OnTimeOut()
    {
      StringBuilder stringBuilder = new StringBuilder("----- Battle TimeOut. \n");
      this.OnTimeOut(ref stringBuilder);
      stringBuilder.Append("\n ----------------------------------------------- \n");
      stringBuilder.AppendFormat("IsWaitingForActionEnd :\n");
      if (!this.IsActionInProgress(stringBuilder))
      {
        stringBuilder.Append(" - no action are blocking.\n");
      }
      stringBuilder.AppendFormat("IsContenderRoundFinished :\n");
      if (this.IsContenderRoundFinished(stringBuilder))
      {
        stringBuilder.Append(" - no action are blocking.\n");
      }
      stringBuilder.Append("\n ----------------------------------------------- \n");
      stringBuilder.Append("PresentationUnitsFightDatas :\n");
      Presentation.PresentationChoreographyController.DumpFightDatas(stringBuilder, this.BattleGuid);
      // Putting realtimeSinceStartup in the file name keeps successive dumps from the same session
      // apart.
      string fileName = string.Format("battle_timeout_report_{0}.txt", UnityEngine.Time.realtimeSinceStartup);
      string reportPath = System.IO.Path.Combine((Cyrotor.Framework.Automation.Session.SessionConfiguration != null ? Cyrotor.Framework.Automation.Session.SessionConfiguration.OutputFolder : Cyrotor.Framework.Application.TempDirectory), fileName);
      System.IO.File.WriteAllText(reportPath, stringBuilder.ToString());
      Diagnostics.LogWarning("OnTimeOut generate a report at " + reportPath);
      if (PresentationPawn.RecordPawnAnimationTimeline)
      {
        this.WriteAnimationTimelines();
      }
      InGame.OnPassTurnTimeout();
      // When this option is on, the stuck fight is cleaned up on the next OnUpdate rather than
      // here.
      if (PresentationChoreographyAction.EndActionOnFailSafeLifeTime)
      {
        this.doCleanCurrentFight = true;
      }
    }

    /// <summary>
    /// Appends the state, every action from CurrentActionIndex (or from 0 when none has run) to the
    /// end of the report, the blocking reasons and the choreography state. Used by both the timeout
    /// dump and the reload dump.
    /// </summary>
    public void OnTimeOut(ref StringBuilder strBuilder)
    {
      strBuilder.AppendFormat("\n \n--- Battle status ---\n \n");
      strBuilder.AppendFormat($"Presentation Battle {this.BattleGuid} with current State {this.CurrentBattleState} ActionType {this.initialActionType}.\n");
      if (this.battleReport == null)
      {
        strBuilder.AppendFormat("Invalid BattleReport.\n");
      }
      else
      {
        strBuilder.AppendFormat($"CurrentActionIndex {this.CurrentActionIndex} of {this.battleReport.BattleActionCount - 1}:\n");
        int firstActionIndex = ((this.CurrentActionIndex >= 0) ? this.CurrentActionIndex : 0);
        for (int i = firstActionIndex; i < this.battleReport.BattleActionCount; i++)
        {
          strBuilder.AppendFormat($" - [{i}] {this.battleReport.BattleActions[i].Type}\n");
        }
      }
      strBuilder.Append("\n ----------------------------------------------- \n");
      strBuilder.AppendFormat("IsWaitingForActionEnd :\n");
      if (!this.IsActionInProgress(strBuilder))
      {
        strBuilder.Append(" - no action are blocking.\n");
      }
      strBuilder.AppendFormat("IsContenderRoundFinished :\n");
      if (this.IsContenderRoundFinished(strBuilder))
      {
        strBuilder.Append(" - no action are blocking.\n");
      }
      Presentation.PresentationChoreographyController.DumpPresentationChoreographies(ref strBuilder, this.BattleGuid, false, false);
    }

    /// <summary>
    /// Collects the pawns involved in running or blocking actions and serializes their animation
    /// timelines. Does nothing when no pawn is found.
    /// </summary>
    public void WriteAnimationTimelines()
    {
      List<PresentationPawn> stuckPawnsDebug = this.GetStuckPawnsDebug();
      if (stuckPawnsDebug.Count == 0)
      {
        return;
      }
      AnimationTimelineHolder[] timelineHolders = new AnimationTimelineHolder[stuckPawnsDebug.Count];
      for (int pawnIndex = stuckPawnsDebug.Count - 1; pawnIndex >= 0; pawnIndex--)
      {
        timelineHolders[pawnIndex] = stuckPawnsDebug[pawnIndex].CreateAnimationTimelineHolder();
      }
      string outputFolder = ((Cyrotor.Framework.Automation.Session.SessionConfiguration != null) ? Cyrotor.Framework.Automation.Session.SessionConfiguration.OutputFolder : Cyrotor.Framework.Application.TempDirectory);
      DateTime now = DateTime.Now;
      // The name holds only the hour and minute, and FileMode.Create truncates an existing file.
      // Two writes within the same minute therefore keep only the later one.
      string fileName = "animation_timeline_" + now.Hour.ToString("D2") + "h" + now.Minute.ToString("D2") + "m.bin";
      string path = System.IO.Path.Combine(outputFolder, fileName);
      // The serialization format is taken from the path, here from the .bin extension.
      SerializationFormat serializationFormatFromPath = Cyrotor.Path.GetSerializationFormatFromPath(path);
      using FileStream stream = System.IO.File.Open(path, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
      using Serializer serializer = Cyrotor.Mercury.Serialization.Serializer.Create(serializationFormatFromPath, stream, SerializationMode.Write);
      serializer.SerializeElement("timelineHolders", timelineHolders);
    }

    /// <summary>
    /// Shared by strike-type actions. It applies health with the hit flag set, updates every
    /// district in the action that has a valid GUID, then acknowledges the battle order.
    /// </summary>
    public void OnStrikeHit(ref BattleReportAction battleReportAction)
    {
      this.OnSetUnitHealth(ref battleReportAction, true);
      int length = battleReportAction.DistrictInfo.Length;
      for (int i = 0; i < length; i++)
      {
        ref BattleReportDistrictInfo districtInfo = ref battleReportAction.DistrictInfo[i];
        if (districtInfo.SimulationEntityGUID.IsValid)
        {
          this.OnDistrictInfoChanged(ref districtInfo);
        }
      }
      int battleOrderIndex = battleReportAction.BattleOrderIndex;
      this.OnBattleOrderEnded(battleOrderIndex);
    }

    /// <summary>
    /// Per-frame driver. A pending fight cleanup uses the whole frame. Otherwise the deferred
    /// queues advance before the units update, so swaps and units created this frame are already in
    /// place when the units update.
    /// </summary>
    internal void OnUpdate()
    {
      if (this.doCleanCurrentFight)
      {
        this.CleanCurrentFight();
        return;
      }
      this.UpdateDoSwapPresentationUnitOwner();
      this.UpdateDoWaitUnstack();
      this.UpdateAsyncPawnDefinitionsToLoad();
      this.UpdateAsyncUnitsToCreate();
      if (this.DelayActionForcedTimer > 0f)
      {
        this.DelayActionForcedTimer -= UnityEngine.Time.deltaTime;
      }
      for (int unitIndex = this.AllUnits.Count - 1; unitIndex >= 0; unitIndex--)
      {
        this.AllUnits[unitIndex]?.OnUpdate();
      }
      // Optional automation watchdog: a state that has run for 60 seconds triggers one timeout
      // dump. Stopping the timer prevents repeats until a later state change starts it again.
      if (this.currentBattleStateTimer.IsRunning && MercuryPreferences.AutoTestActivateBattleStateTimeout && this.currentBattleStateTimer.Elapsed.TotalSeconds >= 60.0)
      {
        this.currentBattleStateTimer.Stop();
        this.OnTimeOut();
      }
    }

    /// <summary>
    /// Tears down all battle presentation before a reload: UI, units, participants and
    /// choreographies. It then posts the unit action, round and result acknowledgements, whose
    /// handlers do not read the empty action. A coroutine waits until the reloaded report moves the
    /// state past Started and then restores the battle cursor.
    /// </summary>
    public void ClearForReload()
    {
      bool isChoreographyRunning = Presentation.PresentationChoreographyController.IsChoreographyRunning(this.BattleGuid);
      bool isFightSequenceInProgress = Presentation.PresentationChoreographyController.IsFightSequenceInProgress(this.BattleGuid);
      Diagnostics.LogWarning($"ClearForReload has been called for battle {this.BattleGuid}, choreography is running: {isChoreographyRunning}, fight sequence in progress: {isFightSequenceInProgress}.");
      this.ClearUIForReload();
      this.Clear();
      BattleReportAction emptyAction = BattleReportAction.Empty;
      this.OnUnitActionAcknowledge(ref emptyAction);
      this.OnRoundAcknowledge(ref emptyAction);
      this.OnBattleResultAcknowledge(ref emptyAction);
      this.CurrentBattleState = PresentationBattleStatus.Invalid;
      this.currentBattleStateTimer.Stop();
      Presentation.PresentationCoroutineController.StartCoroutine(this, new Func<IEnumerator>(this.DoWaitForBattleReload));
    }

    /// <summary>
    /// Stops this battle's choreographies and cleans its fight data. OnUpdate runs it when a
    /// timeout has set doCleanCurrentFight, then the flag is cleared.
    /// </summary>
    public void CleanCurrentFight()
    {
      bool isChoreographyRunning = Presentation.PresentationChoreographyController.IsChoreographyRunning(this.BattleGuid);
      bool isFightSequenceInProgress = Presentation.PresentationChoreographyController.IsFightSequenceInProgress(this.BattleGuid);
      Diagnostics.LogWarning($"CleanCurrentFight has been called for battle {this.BattleGuid}, choreography is running: {isChoreographyRunning}, fight sequence in progress: {isFightSequenceInProgress}.");
      Presentation.PresentationChoreographyController.StopChoreographies(this.BattleGuid);
      Presentation.PresentationChoreographyController.CleanFight(this.BattleGuid);
      this.doCleanCurrentFight = false;
    }

    /// <summary>
    /// Late-update pass over the units in reverse order, skipping null entries.
    /// </summary>
    internal void OnLateUpdate()
    {
      int count = this.AllUnits.Count;
      for (int unitIndex = count - 1; unitIndex >= 0; unitIndex--)
      {
        this.AllUnits[unitIndex]?.OnLateUpdate();
      }
    }

    /// <summary>
    /// Writes the same state dump as a timeout, under a reload file name. Reload calls it before
    /// Clear discards the state it describes.
    /// </summary>
    private void OnReload()
    {
      StringBuilder stringBuilder = new StringBuilder("----- Battle Reload. \n");
      this.OnTimeOut(ref stringBuilder);
      string fileName = string.Format("battle_reload_dump_{0}.txt", UnityEngine.Time.realtimeSinceStartup);
      string reportPath = System.IO.Path.Combine((Cyrotor.Framework.Automation.Session.SessionConfiguration != null) ? Cyrotor.Framework.Automation.Session.SessionConfiguration.OutputFolder : Cyrotor.Framework.Application.TempDirectory, fileName);
      System.IO.File.WriteAllText(reportPath, stringBuilder.ToString());
      Diagnostics.LogWarning("OnReload generate a report at " + reportPath);
    }

    /// <summary>
    /// Queues the swap and tries it at once. If the army is not ready, the entry stays queued and
    /// IsActionInProgress reports the battle as busy.
    /// </summary>
    private void DoSwapPresentationUnitOwner(PresentationBattleUnit battleUnit, PresentationArmy army, UnitActionComplete uponCompletion = null)
    {
      SwapUnitOwnerData swapUnitOwnerData = new SwapUnitOwnerData(battleUnit, army, uponCompletion);
      this.swapUnitOwnerDatas.Add(ref swapUnitOwnerData);
      this.UpdateDoSwapPresentationUnitOwner();
    }

    /// <summary>
    /// Processes queued swaps starting from the newest. An entry whose army is missing, not loaded,
    /// not ready or moving along tiles ends the whole pass, so older entries wait behind it. A
    /// processed entry gives the army's unit to the battle unit with a deployment, opponent or
    /// reinforcement look. At or past Finished the swap is skipped, but the callback still runs.
    /// </summary>
    private void UpdateDoSwapPresentationUnitOwner()
    {
      for (int i = this.swapUnitOwnerDatas.Length - 1; i >= 0; i--)
      {
        ref SwapUnitOwnerData swapUnitOwnerData = ref this.swapUnitOwnerDatas.Data[i];
        PresentationArmy army = swapUnitOwnerData.Army;
        PresentationBattleUnit battleUnit = swapUnitOwnerData.BattleUnit;
        if (army == null || army.PresentationUnit == null || !army.PresentationUnit.IsLoaded || !army.IsReady || army.PresentationUnit.MoveAlongTilesState != default)
        {
          return;
        }
        if (this.CurrentBattleState < PresentationBattleStatus.Finished && army.PresentationUnit != null && battleUnit != null)
        {
          Presentation.PresentationEntityFactoryController.ForceArmyPosition(army);
          battleUnit.SwapPresentationUnitOwner(army.PresentationUnit);
          PresentationVisualStatus visualStatus = this.DoesLocalEmpireHaveSameRole(army.EmpireIndex) ? PresentationVisualStatus.Deployment : PresentationVisualStatus.OpponentDeployment;
          if (battleUnit.BattleUnitInfo.BattleUnitState == BattleUnitState.Reinforcement)
          {
            visualStatus = PresentationVisualStatus.ReinforcementStandby;
          }
          battleUnit.PresentationUnit.SetVisualStatus(visualStatus);
        }
        UnitActionComplete uponCompletion = swapUnitOwnerData.UponCompletion;
        // The entry is removed before the callback, so a callback that queues another swap only
        // appends behind this loop's position.
        this.swapUnitOwnerDatas.RemoveAt(i);
        uponCompletion?.Invoke(null);
      }
    }

    /// <summary>
    /// Schedules a callback waitDelay seconds from now. UpdateDoWaitUnstack counts it down each
    /// frame.
    /// </summary>
    private void DoWaitUnstack(int empireIndex, float waitDelay, Action<int> uponCompletion = null)
    {
      WaitUnstackData waitUnstackData = new WaitUnstackData(empireIndex, waitDelay, uponCompletion);
      this.waitUnstackDatas.Add(ref waitUnstackData);
      this.UpdateDoWaitUnstack();
    }

    /// <summary>
    /// Iterating backwards lets finished entries be removed in place without skipping any.
    /// </summary>
    private void UpdateDoWaitUnstack()
    {
      for (int i = this.waitUnstackDatas.Length - 1; i >= 0; i--)
      {
        ref WaitUnstackData waitUnstackData = ref this.waitUnstackDatas.Data[i];
        if (waitUnstackData.Delay > 0f)
        {
          waitUnstackData.Delay -= UnityEngine.Time.deltaTime;
          if (waitUnstackData.Delay <= 0f)
          {
            int empireIndex = waitUnstackData.EmpireIndex;
            Action<int> uponCompletion = waitUnstackData.UponCompletion;
            this.waitUnstackDatas.RemoveAt(i);
            // The callback runs after removal and receives the empire index stored with the entry.
            uponCompletion?.Invoke(empireIndex);
          }
        }
      }
    }

    /// <summary>
    /// Marks every arena tile with this battle's GUID in the world-map feedback, or clears the mark
    /// with ulong.MaxValue. Does nothing if the arena is already in the requested state.
    /// </summary>
    public void ToggleBattleArenaFeedback(bool show)
    {
      if (this.IsDisplayed == show)
      {
        return;
      }
      this.IsDisplayed = show;
      for (int i = 0; i < this.Arena.Area.Positions.Count; i++)
      {
        WorldPosition worldPosition = this.Arena.Area.Positions[i];
        Presentation.WorldMapFeedbackProvider.SetBattleIndex(worldPosition.ToHexagonOffsetCoords(), show ? ((ulong)this.BattleGuid) : ulong.MaxValue, false);
      }
    }

    /// <summary>
    /// Highlights the arena as selected and shows the deployment areas. Returns early when the
    /// terrain controller is absent, or when either the preview flag or the display flag already
    /// equals show. Capture point flags are switched to the Selected event on the way in.
    /// </summary>
    public void DisplayArenaAsSelected(bool show, bool selected, BattleGroupRoleType role = BattleGroupRoleType.None)
    {
      if (Presentation.PresentationTerrainController == null || this.IsPreviewDisplayed == show || this.IsDisplayed == show)
      {
        return;
      }
      this.UpdateCapturePointsOwnerLevelBuild(show, HgFxAnchorComponent.EventNameEnum.Selected);
      this.IsPreviewDisplayed = show;
      for (int i = 0; i < this.Arena.Area.Positions.Count; i++)
      {
        WorldPosition worldPosition = this.Arena.Area.Positions[i];
        Presentation.WorldMapFeedbackProvider.SetBattleSelected(worldPosition.ToHexagonOffsetCoords(), selected);
        Presentation.WorldMapFeedbackProvider.SetBattlePreviewed(worldPosition.ToHexagonOffsetCoords(), false);
      }
      this.DisplayDeploymentArea(show, role);
    }

    /// <summary>
    /// Nothing changes while Sieging. Past Deployment (by declared order) the areas are hidden even
    /// when show is true.
    /// </summary>
    public void DisplayDeploymentArea(bool show, BattleGroupRoleType role)
    {
      if (Presentation.PresentationTerrainController == null)
      {
        return;
      }
      if (this.CurrentBattleState == PresentationBattleStatus.Sieging)
      {
        return;
      }
      show = show && this.CurrentBattleState <= PresentationBattleStatus.Deployment;
      this.SetDeploymentAreaFeedback(ref this.Defender, show, role);
      this.SetDeploymentAreaFeedback(ref this.Attacker, show, role);
    }

    /// <summary>
    /// Picks the attacker or defender deployment area from the group's own role and paints its
    /// tiles with the group leader's empire index. Debug hexagons are drawn as well when a debug
    /// layer exists and its color has non-zero alpha.
    /// </summary>
    private void SetDeploymentAreaFeedback(ref BattleReportGroupInfo group, bool show, BattleGroupRoleType unitRole)
    {
      CustomTileIndexArea area = ((group.Role != BattleGroupRoleType.Attacker) ? this.Arena.DefenderDeploymentArea : this.Arena.AttackerDeploymentArea);
      if (area == null)
      {
        return;
      }
      if (PresentationBattleController.DebugLayerID >= 0 && 0f < Presentation.PresentationBattleReportController.DebugTileColorData.Alpha)
      {
        this.terrainDebuggingService.DisplayDeploymentPosition(PresentationBattleController.DebugLayerID, ref area, show, group.LeaderEmpireIndex);
      }
      int tileIndexesCount = area.TileIndexesCount;
      for (int i = 0; i < tileIndexesCount; i++)
      {
        OffsetCoords hexagonOffsetFromTileIndex = WorldPosition.GetHexagonOffsetFromTileIndex(area.TileIndexes[i]);
        Presentation.WorldMapFeedbackProvider.SetDeploymentArea(hexagonOffsetFromTileIndex, show, (uint)group.LeaderEmpireIndex);
      }
    }

    /// <summary>
    /// Clears only the debug hexagons of one deployment area; the world-map feedback is left
    /// unchanged.
    /// </summary>
    private void ResetDeploymentAreaFeedback(BattleGroupRoleType role)
    {
      CustomTileIndexArea area = ((role == BattleGroupRoleType.Attacker) ? this.Arena.AttackerDeploymentArea : this.Arena.DefenderDeploymentArea);
      if (area != null)
      {
        this.terrainDebuggingService.ClearHexagons(PresentationBattleController.DebugLayerID, area.TileIndexes, area.TileIndexesCount);
      }
    }

    /// <summary>
    /// Full reset used by Destroy: world-map deployment feedback is turned off for both groups,
    /// then both areas' debug hexagons are cleared.
    /// </summary>
    private void ResetDeploymentAreaFeedbacks()
    {
      this.SetDeploymentAreaFeedback(ref this.Attacker, show: false, BattleGroupRoleType.Attacker);
      this.SetDeploymentAreaFeedback(ref this.Defender, show: false, BattleGroupRoleType.Defender);
      this.ResetDeploymentAreaFeedback(BattleGroupRoleType.Attacker);
      this.ResetDeploymentAreaFeedback(BattleGroupRoleType.Defender);
    }

    /// <summary>
    /// Puts the cursor back to default and hides the battle windows and unit pins before the
    /// battle's objects are released.
    /// </summary>
    private void ClearUIForReload()
    {
      Presentation.PresentationCursorController.ChangeToDefaultCursor(true);
      WindowsUtils.HideWindow<BattleArmyScreen>(true);
      WindowsUtils.HideWindow<BattleScreen>(true);
      WindowsUtils.GetWindow<PinsWindow>().DeactivateSubset<BattleUnitPinsSubset>();
    }

    /// <summary>
    /// Waits one frame at a time until the reloaded report has moved the state past Started.
    /// Auto-resolved battles, and states not valid for selection, keep the default cursor.
    /// </summary>
    private IEnumerator DoWaitForBattleReload()
    {
      while (this.CurrentBattleState <= PresentationBattleStatus.Started)
      {
        yield return null;
      }
      if (this.battleReport.HasBeenAutoResolve || !this.IsBattleStateValidForSelection)
      {
        yield break;
      }
      Presentation.PresentationCursorController.ChangeToBattleReportCursor(this.battleReport.BattleGuid);
    }

    /// <summary>
    /// Dispatches one action to its handler, then applies any vision data the action carries, then
    /// runs its children depth-first. Each child therefore sees the effects of its parent. Unknown
    /// types log an error and skip both the vision update and the children.
    /// </summary>
    private void ExecuteAction(ref BattleReportAction battleReportAction)
    {
      Diagnostics.Log($"Presentation Battle {this.BattleGuid}: Execute action[{this.CurrentActionIndex}]: {battleReportAction.Print()} (initialActionType: {this.initialActionType})");
      switch (battleReportAction.Type)
      {
        case BattleReportActionTypes.BattleAreaLoaded:
          this.OnBattleAreaLoaded(ref battleReportAction);
          break;
        case BattleReportActionTypes.BattleLoaded:
          this.OnBattleLoaded(ref battleReportAction);
          break;
        case BattleReportActionTypes.BattleGrown:
          this.OnBattleGrown(ref battleReportAction);
          break;
        case BattleReportActionTypes.CapturePointsLoaded:
          this.OnCapturePointsLoaded(ref battleReportAction);
          break;
        case BattleReportActionTypes.ContenderConfirmed:
          this.OnContenderConfirmed(ref battleReportAction);
          break;
        case BattleReportActionTypes.ContenderJoined:
          this.OnContenderJoined(ref battleReportAction);
          break;
        case BattleReportActionTypes.ParticipantJoined:
          this.OnParticipantJoined(ref battleReportAction);
          break;
        case BattleReportActionTypes.PlayerParticipantUnitCreation:
          this.OnParticipantUnitCreation(ref battleReportAction);
          break;
        case BattleReportActionTypes.BattleUnitSwap:
          this.OnUnitSwapped(ref battleReportAction);
          break;
        case BattleReportActionTypes.BattleUnitJoined:
          this.OnUnitJoined(ref battleReportAction);
          break;
        case BattleReportActionTypes.StartSiege:
          this.OnStartSiege(ref battleReportAction);
          break;
        case BattleReportActionTypes.ContinueSiege:
          this.OnContinueSiege(ref battleReportAction);
          break;
        case BattleReportActionTypes.UpdateSiegeStatus:
          this.OnUpdateSiegeStatus(ref battleReportAction);
          break;
        case BattleReportActionTypes.UpdateSiegeParticipant:
          this.OnUpdateSiegeParticipant(ref battleReportAction);
          break;
        case BattleReportActionTypes.StartConfirmation:
          this.OnStartConfirmation(ref battleReportAction);
          break;
        case BattleReportActionTypes.StartReinforcement:
          this.OnStartReinforcement(ref battleReportAction);
          break;
        case BattleReportActionTypes.AdditionalParticipantJoined:
          this.OnAdditionalParticipantJoined(ref battleReportAction);
          break;
        case BattleReportActionTypes.AdditionalParticipantExcluded:
          this.OnAdditionalParticipantExcluded(ref battleReportAction);
          break;
        case BattleReportActionTypes.StartDeployment:
          this.OnStartDeployment(ref battleReportAction);
          break;
        case BattleReportActionTypes.PlayerParticipantDeployed:
          this.OnParticipantDeployed(ref battleReportAction);
          break;
        case BattleReportActionTypes.DeploymentZone:
          this.OnReportDeploymentZone(ref battleReportAction);
          break;
        case BattleReportActionTypes.BattleEndUnstack:
          this.OnEndUnstack(ref battleReportAction);
          break;
        case BattleReportActionTypes.BattleUnstackAcknowledge:
          this.OnUnstackAcknowledge(ref battleReportAction);
          break;
        case BattleReportActionTypes.BattleEndDeployment:
          this.OnEndDeployment(ref battleReportAction);
          break;
        case BattleReportActionTypes.BattleDeploymentAcknowledge:
          this.OnDeploymentAcknowledge(ref battleReportAction);
          break;
        case BattleReportActionTypes.BattleUnitConfirmDeployment:
          this.OnUnitConfirmDeployment(ref battleReportAction);
          break;
        case BattleReportActionTypes.BattleEndUnitTurn:
          this.OnEndUnitTurn(ref battleReportAction);
          break;
        case BattleReportActionTypes.BattleUnitMove:
          this.OnUnitMove(ref battleReportAction);
          break;
        case BattleReportActionTypes.BattleUnitMoveAndAttack:
          this.OnUnitMoveAndAttack(ref battleReportAction);
          break;
        case BattleReportActionTypes.BattleUnitAttack:
          this.OnUnitAttack(ref battleReportAction);
          break;
        case BattleReportActionTypes.ArtilleryStrike:
          this.OnArtilleryStrike(ref battleReportAction);
          break;
        case BattleReportActionTypes.AirStrike:
          this.OnAirStrike(ref battleReportAction);
          break;
        case BattleReportActionTypes.DogfigthLost:
          this.OnDogfightLost(ref battleReportAction);
          break;
        case BattleReportActionTypes.MissileStrike:
          this.OnMissileStrike(ref battleReportAction);
          break;
        case BattleReportActionTypes.NuclearStrike:
          this.OnNuclearStrike(ref battleReportAction);
          break;
        case BattleReportActionTypes.BattleUnitGoto:
          this.OnUnitGoto(ref battleReportAction);
          break;
        case BattleReportActionTypes.BattleUnitTeleport:
          this.OnUnitTeleport(ref battleReportAction);
          break;
        case BattleReportActionTypes.NewRound:
          this.OnNewRound(ref battleReportAction);
          break;
        case BattleReportActionTypes.StartEmpireRound:
          this.OnStartEmpireRound(ref battleReportAction);
          break;
        case BattleReportActionTypes.EndEmpireRound:
          this.OnEndEmpireRound(ref battleReportAction);
          break;
        case BattleReportActionTypes.BattleResult:
          this.OnBattleResult(ref battleReportAction);
          break;
        case BattleReportActionTypes.BattleEnded:
          this.OnBattleEnded(ref battleReportAction);
          break;
        case BattleReportActionTypes.BattleResultAcknowledge:
          this.OnBattleResultAcknowledge(ref battleReportAction);
          break;
        case BattleReportActionTypes.RoundAcknowledge:
          this.OnRoundAcknowledge(ref battleReportAction);
          break;
        case BattleReportActionTypes.WaitForTurnBegin:
          this.OnWaitForTurnBegin(ref battleReportAction);
          break;
        case BattleReportActionTypes.SetUnitHealth:
          this.OnSetUnitHealth(ref battleReportAction, false);
          break;
        case BattleReportActionTypes.SetAutoResolve:
          this.OnSetAutoResolveFor(ref battleReportAction);
          break;
        case BattleReportActionTypes.StartForcedAIControl:
          this.OnStartForcedAIControl(ref battleReportAction);
          break;
        case BattleReportActionTypes.StopForcedAIControl:
          this.OnStopForcedAIControl(ref battleReportAction);
          break;
        case BattleReportActionTypes.BattleUnitActionAcknowledge:
          this.OnUnitActionAcknowledge(ref battleReportAction);
          break;
        case BattleReportActionTypes.SpoilsOfWarMoney:
        case BattleReportActionTypes.SpoilsOfWarFame:
        case BattleReportActionTypes.SpoilsOfWarScience:
        case BattleReportActionTypes.SpoilsOfWarFood:
        case BattleReportActionTypes.SpoilsOfWarInfluence:
          this.OnSpoilsOfWarAdded(ref battleReportAction);
          break;
        case BattleReportActionTypes.EmpireEliminated:
          this.OnEmpireEliminated(ref battleReportAction);
          break;
        case BattleReportActionTypes.UpdateDistrictsInBattle:
          this.UpdateBattleDistrictsInBattle(ref battleReportAction);
          break;
        case BattleReportActionTypes.SiegeContinued:
          this.OnSiegeContinued(ref battleReportAction);
          break;
        case BattleReportActionTypes.ParticipantRemoved:
          this.OnParticipantRemoved(ref battleReportAction);
          break;
        case BattleReportActionTypes.ParticipantCleaned:
          this.OnParticipantCleaned(ref battleReportAction);
          break;
        case BattleReportActionTypes.UpdateParticipant:
          this.OnUpdateParticipant(ref battleReportAction);
          break;
        case BattleReportActionTypes.BattleUnitRemoved:
          this.OnUnitRemoved(ref battleReportAction);
          break;
        case BattleReportActionTypes.UpdateBattleUnits:
          this.OnUpdateBattleUnits(ref battleReportAction);
          break;
        case BattleReportActionTypes.UpdateBattleUnitsLockingOrderIndex:
          this.OnUpdateBattleUnitsLockingOrderIndex(ref battleReportAction);
          break;
        case BattleReportActionTypes.UpdateBattleGroupMainArmy:
          this.OnUpdateBattleGroupMainArmy(ref battleReportAction);
          break;
        case BattleReportActionTypes.ActionGroup:
        // Marker actions with nothing to present themselves; their vision and children are still
        // processed below.
        case BattleReportActionTypes.PlayerParticipantUnitCreationConfirmation:
        case BattleReportActionTypes.Synchronization:
          break;
        default:
          Diagnostics.LogError($"Battle {this.BattleGuid}: Unknown action {battleReportAction.Type}.");
          return;
      }
      // Vision carried by an action replaces BattleVision and triggers a visibility refresh.
      if (battleReportAction.BattleVisibility != null)
      {
        battleReportAction.BattleVisibility.CopyTo(ref this.BattleVision, 0);
        Presentation.PresentationVisibilityController.RefreshVisibility();
      }
      for (int i = 0; i < battleReportAction.ChildrenCount; i++)
      {
        this.ExecuteAction(ref battleReportAction.Children[i]);
      }
    }

    /// <summary>
    /// Takes the report's capture points when their count differs or any owner changed, and returns
    /// whether it did. An action without capture points changes nothing and returns false.
    /// </summary>
    private bool TryUpdateCapturePoints(ref BattleReportAction battleReportAction)
    {
      bool changed = false;
      if (battleReportAction.CapturePoints != null && battleReportAction.CapturePoints.Length != 0)
      {
        if (this.Arena.CapturePoints == null || this.Arena.CapturePoints.Length != battleReportAction.CapturePoints.Length)
        {
          changed = true;
        }
        else
        {
          // Points are compared pair by pair at the same array position, and only their owner
          // empire indices are compared.
          int length = battleReportAction.CapturePoints.Length;
          for (int i = 0; i < length; i++)
          {
            ref BattleCapturePoint currentCapturePoint = ref this.Arena.CapturePoints[i];
            ref BattleCapturePoint reportedCapturePoint = ref battleReportAction.CapturePoints[i];
            if (currentCapturePoint.OwnerEmpireIndex != reportedCapturePoint.OwnerEmpireIndex)
            {
              changed = true;
              break;
            }
          }
        }
        if (changed)
        {
          this.Arena.CapturePoints = battleReportAction.CapturePoints;
        }
      }
      return changed;
    }

    private void OnUpdateSiegeStatus(ref BattleReportAction battleReportAction)
    {
    }

    /// <summary>
    /// Marks this empire's contender as wanting to go on sieging.
    /// </summary>
    private void OnContinueSiege(ref BattleReportAction battleReportAction)
    {
      int contenderIndex = this.GetContenderIndex(battleReportAction.EmpireIndex);
      this.Contenders.Data[contenderIndex].WantToContinueSieging = true;
    }

    /// <summary>
    /// Enters Sieging with this empire playing. The client of the attacking leader switches to the
    /// battle cursor.
    /// </summary>
    private void OnStartSiege(ref BattleReportAction battleReportAction)
    {
      this.CurrentBattleState = PresentationBattleStatus.Sieging;
      this.currentBattleStateTimer.Start();
      this.CurrentPlayingEmpireIndex = battleReportAction.EmpireIndex;
      if (Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex == this.Attacker.LeaderEmpireIndex)
      {
        Presentation.PresentationCursorController.ChangeToBattleReportCursor(this.battleReport.BattleGuid);
      }
    }

    /// <summary>
    /// Enters WaitingConfirmation and hides armies standing on arena tiles that are not
    /// participants; only those locked by battle are hidden.
    /// </summary>
    private void OnStartConfirmation(ref BattleReportAction battleReportAction)
    {
      this.CurrentBattleState = PresentationBattleStatus.WaitingConfirmation;
      this.currentBattleStateTimer.Start();
      this.CurrentPlayingEmpireIndex = battleReportAction.EmpireIndex;
      if (Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex == this.Attacker.LeaderEmpireIndex)
      {
        Presentation.PresentationCursorController.ChangeToBattleReportCursor(this.battleReport.BattleGuid);
      }
      this.SetThirdPartyArmiesHiddenByBattle(true);
    }

    /// <summary>
    /// Reinforcement markers are refreshed when reinforcement starts.
    /// </summary>
    private void OnStartReinforcement(ref BattleReportAction battleReportAction)
    {
      this.RefreshParticipantFeedbacks();
    }

    /// <summary>
    /// Copies the reported info onto the existing participant, or creates one for the Army,
    /// Garrison and Militia types; other types without a participant are ignored.
    /// ParticipantChanged fires in both cases. An empire without a contender returns before
    /// anything happens.
    /// </summary>
    private void UpdateParticipantInfos(ref BattleReportAction battleReportAction)
    {
      int contenderIndex = this.GetContenderIndex(battleReportAction.EmpireIndex);
      if (contenderIndex < 0)
      {
        return;
      }
      ref PresentationBattleContender contender = ref this.Contenders.Data[contenderIndex];
      ref ParticipantInfo participantInfo = ref battleReportAction.ParticipantInfo;
      if (this.TryGetParticipant(participantInfo.ParticipantGUID, out PresentationParticipant participant))
      {
        participantInfo.CopyTo(ref participant.ParticipantInfo);
      }
      else if (participantInfo.ParticipantType == ParticipantType.Army || participantInfo.ParticipantType == ParticipantType.Garrison || participantInfo.ParticipantType == ParticipantType.Militia)
      {
        this.CreateParticipant(ref participantInfo, ref contender);
      }
      this.ParticipantChanged?.Invoke(participantInfo.ParticipantGUID);
    }

    /// <summary>
    /// An army joining after WaitingConfirmation is hidden at once. Armies joining earlier are
    /// hidden later along with the rest.
    /// </summary>
    private void OnAdditionalParticipantJoined(ref BattleReportAction battleReportAction)
    {
      ref readonly ParticipantInfo participantInfo = ref battleReportAction.ParticipantInfo;
      if (this.CurrentBattleState > PresentationBattleStatus.WaitingConfirmation)
      {
        PresentationArmy army = Presentation.PresentationEntityFactoryController.GetArmy(participantInfo.ParticipantGUID);
        if (army != null)
        {
          army.SetHiddenByFlag(true, PresentationHideFlags.Battle);
        }
      }
      this.UpdateParticipantInfos(ref battleReportAction);
    }

    /// <summary>
    /// Counterpart of OnAdditionalParticipantJoined: after WaitingConfirmation, an excluded army
    /// has its battle hide flag cleared.
    /// </summary>
    private void OnAdditionalParticipantExcluded(ref BattleReportAction battleReportAction)
    {
      ref readonly ParticipantInfo participantInfo = ref battleReportAction.ParticipantInfo;
      if (this.CurrentBattleState > PresentationBattleStatus.WaitingConfirmation)
      {
        PresentationArmy army = Presentation.PresentationEntityFactoryController.GetArmy(participantInfo.ParticipantGUID);
        if (army != null)
        {
          army.SetHiddenByFlag(false, PresentationHideFlags.Battle);
        }
      }
      this.UpdateParticipantInfos(ref battleReportAction);
    }

    /// <summary>
    /// After the battle, each participant army is reactivated and unhidden. It is given a new
    /// presentation unit if its own was handed to a battle unit and not returned.
    /// </summary>
    private void CheckEnableArmyAfterBattle()
    {
      int length = this.Contenders.Length;
      for (int i = 0; i < length; i++)
      {
        ref PresentationBattleContender contender = ref this.Contenders.Data[i];
        int count = contender.Participants.Count;
        for (int j = 0; j < count; j++)
        {
          PresentationArmy army = Presentation.PresentationEntityFactoryController.GetArmy(contender.Participants[j].SimulationEntityGuid);
          if (army == null)
          {
            continue;
          }
          if (!army.GameObject.activeInHierarchy)
          {
            army.GameObject.SetActive(true);
          }
          army.SetHiddenByFlag(false, PresentationHideFlags.Battle);
          if (army.PresentationUnit == null)
          {
            army.CreatePresentationUnit();
          }
        }
      }
    }

    /// <summary>
    /// Applies the Battle hide flag to participant armies only.
    /// </summary>
    private void SetParticipantArmiesHiddenByBattle(bool hidden)
    {
      int length = this.Contenders.Length;
      for (int i = 0; i < length; i++)
      {
        ref PresentationBattleContender contender = ref this.Contenders.Data[i];
        int count = contender.Participants.Count;
        for (int j = 0; j < count; j++)
        {
          PresentationArmy army = Presentation.PresentationEntityFactoryController.GetArmy(contender.Participants[j].SimulationEntityGuid);
          if (army != null)
          {
            army.SetHiddenByFlag(hidden, PresentationHideFlags.Battle);
          }
        }
      }
    }

    /// <summary>
    /// Applies the Battle hide flag to the army on each arena tile. Hiding touches only armies
    /// locked by battle; showing touches every army found.
    /// </summary>
    private void SetAllArmiesHiddenByBattle(bool hidden)
    {
      int count = this.Arena.Area.Positions.Count;
      for (int i = 0; i < count; i++)
      {
        WorldPosition worldPosition = this.Arena.Area.Positions[i];
        PresentationArmy army = Presentation.PresentationEntityFactoryController.GetArmyAtPosition(worldPosition) as PresentationArmy;
        if (army != null && (!hidden || army.IsLockedByBattle))
        {
          army.SetHiddenByFlag(hidden, PresentationHideFlags.Battle);
        }
      }
    }

    /// <summary>
    /// Like SetAllArmiesHiddenByBattle, but armies that are participants of this battle are left
    /// unchanged.
    /// </summary>
    private void SetThirdPartyArmiesHiddenByBattle(bool hidden)
    {
      int count = this.Arena.Area.Positions.Count;
      for (int i = 0; i < count; i++)
      {
        WorldPosition worldPosition = this.Arena.Area.Positions[i];
        PresentationArmy army = Presentation.PresentationEntityFactoryController.GetArmyAtPosition(worldPosition) as PresentationArmy;
        if (army != null && !this.TryGetParticipant(army.SimulationEntityGuid, out PresentationParticipant _) && (!hidden || army.IsLockedByBattle))
        {
          army.SetHiddenByFlag(hidden, PresentationHideFlags.Battle);
        }
      }
    }

    /// <summary>
    /// Queues pawn asset loads for every living unit of every participant before deployment. The
    /// visual affinity is matched by name, falling back to index 0 when none matches, and the first
    /// budgeted loading step runs at once.
    /// </summary>
    private void OnStartDeployment(ref BattleReportAction battleReportAction)
    {
      int length = this.Contenders.Length;
      for (int i = 0; i < length; i++)
      {
        ref PresentationBattleContender contender = ref this.Contenders.Data[i];
        int count = contender.Participants.Count;
        for (int j = 0; j < count; j++)
        {
          ref ParticipantInfo participantInfo = ref contender.Participants[j].ParticipantInfo;
          int unitCount = participantInfo.BattleReportUnitInfos.Length;
          for (int k = 0; k < unitCount; k++)
          {
            ref BattleReportUnitInfo unitInfo = ref participantInfo.BattleReportUnitInfos[k];
            // Dead units need no pawns loaded.
            if (unitInfo.HealthRatio <= FixedPoint.Zero)
            {
              continue;
            }
            PresentationUnitDefinition presentationUnitDefinition = (Presentation.PresentationEntityFactoryController.UnitDefinitionDatabase.GetValue(unitInfo.UnitDefinitionName) as UnitDefinition).PresentationUnitDefinition;
            int visualAffinityIndex = 0;
            int visualAffinityCount = presentationUnitDefinition.PawnDefinitionsPerVisualAffinities.Length;
            for (int l = 0; l < visualAffinityCount; l++)
            {
              if (presentationUnitDefinition.PawnDefinitionsPerVisualAffinities[l].VisualAffinityName == unitInfo.VisualAffinityName)
              {
                visualAffinityIndex = l;
                break;
              }
            }
            PresentationPawnDefinition[] pawnDefinitions = presentationUnitDefinition.PawnDefinitionsPerVisualAffinities[visualAffinityIndex].PresentationPawns;
            PawnDefinitionsToLoad pawnDefinitionsToLoad = new PawnDefinitionsToLoad(pawnDefinitions, ref unitInfo, contender.Role);
            this.asyncPawnDefinitionsToLoad.Add(ref pawnDefinitionsToLoad);
          }
        }
      }
      this.UpdateAsyncPawnDefinitionsToLoad();
    }

    /// <summary>
    /// Enters DeployingParticipants and hides the arena armies. A battle coming straight from
    /// Started also turns all units instantly to face the other side.
    /// </summary>
    private void OnReadyToStartDeployment()
    {
      PresentationBattleStatus previousBattleState = this.CurrentBattleState;
      this.CurrentBattleState = PresentationBattleStatus.DeployingParticipants;
      this.currentBattleStateTimer.Start();
      this.SetAllArmiesHiddenByBattle(true);
      if (this.Defender.ArmyGuid.IsValid)
      {
        Presentation.PresentationBattlePreviewController.OnBattleConfirmed(this.BattleGuid);
      }
      if (previousBattleState == PresentationBattleStatus.Started)
      {
        this.DoMakeUnitsFaceOtherSide(BattleGroupRoleType.None, FormationMoveBehaviour.Teleport);
      }
    }

    /// <summary>
    /// Advances pawn loading within the frame's 3 ms creation budget, which it shares with
    /// UpdateAsyncUnitsToCreate. Each entry walks its definitions: already loaded ones are passed,
    /// and an unloaded one starts a coroutine once and holds the entry until it finishes. An entry
    /// is removed once every definition has been passed.
    /// </summary>
    private void UpdateAsyncPawnDefinitionsToLoad()
    {
      // The budget is in milliseconds; only UpdateAsyncUnitsToCreate adds to this total here.
      if (PresentationBattleController.BattlePawnCreationTimeSpentThisFrame >= 3.0)
      {
        return;
      }
      for (int i = this.asyncPawnDefinitionsToLoad.Length - 1; i >= 0; i--)
      {
        ref PawnDefinitionsToLoad pawnDefinitionsToLoad = ref this.asyncPawnDefinitionsToLoad.Data[i];
        int count = pawnDefinitionsToLoad.PawnDefinitions.Length;
        while (pawnDefinitionsToLoad.CurrentPawnDefinitionIndex < count)
        {
          PresentationPawnDefinition pawnDefinition = pawnDefinitionsToLoad.PawnDefinitions[pawnDefinitionsToLoad.CurrentPawnDefinitionIndex];
          if (!pawnDefinition.HaveAssetsBeenLoaded)
          {
            if (pawnDefinitionsToLoad.Coroutine == null)
            {
              pawnDefinitionsToLoad.Coroutine = Presentation.PresentationCoroutineController.StartCoroutine(this, new Func<PresentationPawnDefinition, IEnumerator>(PresentationPawnDefinitionLoader.AsyncLoadPresentationPawnDefinition), pawnDefinition);
            }
            if (!pawnDefinitionsToLoad.Coroutine.IsFinished)
            {
              // Leaves this entry where it is. The coroutine keeps running, and the same index is
              // checked again on a later frame.
              break;
            }
          }
          pawnDefinitionsToLoad.CurrentPawnDefinitionIndex++;
          pawnDefinitionsToLoad.Coroutine = null;
        }
        if (pawnDefinitionsToLoad.CurrentPawnDefinitionIndex == count)
        {
          this.asyncPawnDefinitionsToLoad.RemoveAt(i);
        }
      }
    }

    /// <summary>
    /// Enters Deployment. A local client viewing this battle sees its own deployment area and, on
    /// first entry, its cursor selects the first unit of its main army.
    /// </summary>
    private void OnParticipantDeployed(ref BattleReportAction battleReportAction)
    {
      PresentationBattleStatus previousBattleState = this.CurrentBattleState;
      this.CurrentBattleState = PresentationBattleStatus.Deployment;
      this.currentBattleStateTimer.Start();
      BattleReportCursor battleReportCursor = Presentation.PresentationCursorController.CurrentCursor as BattleReportCursor;
      if (battleReportCursor != null && battleReportCursor.BattleGuid == this.BattleGuid)
      {
        bool isAttacker = this.GetRoleFor(Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex) == BattleGroupRoleType.Attacker;
        this.DisplayDeploymentArea(true, isAttacker ? BattleGroupRoleType.Attacker : BattleGroupRoleType.Defender);
        // Only on the transition into Deployment, so repeated deployed actions do not move the
        // selection.
        if (previousBattleState != this.CurrentBattleState)
        {
          PresentationParticipant participant = null;
          if (Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex == this.Attacker.LeaderEmpireIndex)
          {
            this.TryGetParticipant(this.Attacker.ArmyGuid, out participant);
          }
          else if (Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex == this.Defender.LeaderEmpireIndex)
          {
            this.TryGetParticipant(this.Defender.ArmyGuid, out participant);
          }
          if (participant != null && participant.ParticipantInfo.BattleReportUnitInfos.Length != 0)
          {
            SimulationEntityGUID battleUnitGuid = participant.ParticipantInfo.BattleReportUnitInfos[0].BattleUnitGuid;
            if (this.TryGetBattleUnit(battleUnitGuid, out PresentationBattleUnit battleUnit))
            {
              Presentation.PresentationCursorController.ChangeToBattleReportUnitCursor(battleUnit);
            }
          }
        }
      }
      this.SetAllArmiesHiddenByBattle(true);
      if (this.Defender.ArmyGuid.IsValid)
      {
        Presentation.PresentationBattlePreviewController.OnBattleConfirmed(this.BattleGuid);
      }
    }

    /// <summary>
    /// Starts the battle and unpacks AdditionalData: the sign bit flags a battle loaded while
    /// already in progress, bits 0 to 15 hold the current round and the bits above hold the round
    /// limit. Example: sign bit | 12&lt;&lt;16 | 4 gives in-progress, round 4, limit 12, turn 1 and
    /// maximum turn 4 (three rounds per turn).
    /// </summary>
    private void OnBattleLoaded(ref BattleReportAction battleReportAction)
    {
      this.CurrentBattleState = PresentationBattleStatus.Started;
      this.currentBattleStateTimer.Start();
      this.SiegeInfoIndex = this.battleReport.SiegeInfoIndex;
      ref TileInfo tileInfo = ref Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.TileInfo.Data[this.battleReport.DefenderTileIndex];
      this.DefenderTerritoryIndex = tileInfo.TerritoryIndex;
      int additionalData = battleReportAction.AdditionalData;
      // Subtracting int.MinValue clears the sign bit, leaving only the two packed counts.
      this.wasLoadedInProgress = (additionalData & int.MinValue) == int.MinValue;
      if (this.wasLoadedInProgress)
      {
        additionalData -= int.MinValue;
      }
      this.CurrentRound = additionalData & 0xFFFF;
      this.MaximumRoundCount = additionalData >> 16;
      this.CurrentTurn = this.CurrentRound / 3;
      this.MaximumTurn = UnityEngine.Mathf.CeilToInt(this.MaximumRoundCount / 3f);
      this.BattleMainDirection = battleReportAction.Direction;
      // An army cursor pointing at the attacking army is sent back.
      ArmyCursor armyCursor = Presentation.PresentationCursorController.CurrentCursor as ArmyCursor;
      if (armyCursor != null && armyCursor.EntityGUID == this.Attacker.ArmyGuid)
      {
        armyCursor.Back();
      }
      if (this.Defender.ArmyGuid.IsValid)
      {
        Presentation.PresentationBattlePreviewController.OnBattleStarted(this.BattleGuid);
      }
    }

    /// <summary>
    /// Rebuilds the arena from the reported tiles. Marks are cleared first so old tiles lose them,
    /// the unit-per-position table is reallocated to the tile count and existing units are
    /// registered again. Marks come back only if the battle should be visible locally.
    /// </summary>
    private void OnBattleAreaLoaded(ref BattleReportAction battleReportAction)
    {
      int length = battleReportAction.BattleArenaTileIndexes.Length;
      this.ToggleBattleArenaFeedback(false);
      this.Arena.Area.Positions.Clear();
      this.Arena.Area.AddTileIndexes(battleReportAction.BattleArenaTileIndexes);
      this.Arena.UnitPerPosition = new PresentationBattleUnit[length];
      int count = this.AllUnits.Count;
      for (int i = 0; i < count; i++)
      {
        PresentationBattleUnit battleUnit = this.AllUnits[i];
        if (battleUnit != null)
        {
          this.Arena.SetUnitAt(battleUnit.WorldPosition, battleUnit, false);
        }
      }
      this.UpdateBattleDistrictsInBattle(ref battleReportAction);
      if (this.ShouldBeVisible())
      {
        this.ToggleBattleArenaFeedback(true);
      }
    }

    /// <summary>
    /// Stores the points and builds their visuals from the action's list.
    /// </summary>
    private void OnCapturePointsLoaded(ref BattleReportAction battleReportAction)
    {
      this.TryUpdateCapturePoints(ref battleReportAction);
      PresentationBattleHelper.CreatePresentationCapturePoints(battleReportAction.CapturePoints, out this.PresentationCapturePoints);
    }

    /// <summary>
    /// The round limit becomes AdditionalData and the turn limit is recomputed at three rounds per
    /// turn. Outside sieges, the deployment area and army hiding are refreshed.
    /// </summary>
    private void OnBattleGrown(ref BattleReportAction battleReportAction)
    {
      this.MaximumRoundCount = battleReportAction.AdditionalData;
      this.MaximumTurn = UnityEngine.Mathf.CeilToInt(this.MaximumRoundCount / 3f);
      if (this.CurrentBattleState == PresentationBattleStatus.Sieging)
      {
        return;
      }
      BattleReportCursor battleReportCursor = Presentation.PresentationCursorController.CurrentCursor as BattleReportCursor;
      if (battleReportCursor != null && battleReportCursor.BattleGuid == this.BattleGuid)
      {
        bool isAttacker = this.GetRoleFor(Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex) == BattleGroupRoleType.Attacker;
        this.DisplayDeploymentArea(true, isAttacker ? BattleGroupRoleType.Attacker : BattleGroupRoleType.Defender);
      }
      this.SetAllArmiesHiddenByBattle(true);
    }

    /// <summary>
    /// Resets each district's role to None before emptying the collection.
    /// </summary>
    private void ClearDistrictBattleGroup()
    {
      for (int i = 0; i < this.PresentationDistrictsInBattle.Count; i++)
      {
        this.PresentationDistrictsInBattle.Entities[i].BattleGroupRole = BattleGroupRoleType.None;
      }
      this.PresentationDistrictsInBattle.Clear();
    }

    /// <summary>
    /// Syncs the districts in battle with the action's list. Districts no longer listed lose their
    /// role and are removed. Newly listed ones found by GUID are added with their empire's role,
    /// which is None for empires without a contender.
    /// </summary>
    private void UpdateBattleDistrictsInBattle(ref BattleReportAction battleReportAction)
    {
      for (int i = this.PresentationDistrictsInBattle.Count - 1; i >= 0; i--)
      {
        SimulationEntityGUID districtGuid = this.PresentationDistrictsInBattle.EntityGuids[i];
        if (Array.IndexOf(battleReportAction.DistrictGUIDs, districtGuid) < 0)
        {
          this.PresentationDistrictsInBattle.Entities[i].BattleGroupRole = BattleGroupRoleType.None;
          this.PresentationDistrictsInBattle.RemoveAt(i);
        }
      }
      int length = battleReportAction.DistrictGUIDs.Length;
      for (int j = 0; j < length; j++)
      {
        SimulationEntityGUID reportedDistrictGuid = battleReportAction.DistrictGUIDs[j];
        if (!this.PresentationDistrictsInBattle.Contains(reportedDistrictGuid))
        {
          PresentationDistrict district = Presentation.PresentationEntityFactoryController.GetDistrict(reportedDistrictGuid);
          if (district != null)
          {
            this.PresentationDistrictsInBattle.Add(district);
            district.BattleGroupRole = this.GetRoleFor(district.EmpireIndex);
          }
        }
      }
    }

    /// <summary>
    /// Recomputes every district's role after the set of contenders changed.
    /// </summary>
    private void UpdateDistrictsBattleGroup()
    {
      for (int i = 0; i < this.PresentationDistrictsInBattle.Count; i++)
      {
        PresentationDistrict district = this.PresentationDistrictsInBattle.Entities[i];
        district.BattleGroupRole = this.GetRoleFor(district.EmpireIndex);
      }
    }

    /// <summary>
    /// Marks the empire's contender as confirmed; does nothing for an empire with no contender.
    /// </summary>
    private void OnContenderConfirmed(ref BattleReportAction battleReportAction)
    {
      int empireIndex = battleReportAction.EmpireIndex;
      int length = this.Contenders.Length;
      for (int i = 0; i < length; i++)
      {
        ref PresentationBattleContender contender = ref this.Contenders.Data[i];
        if (contender.EmpireIndex == empireIndex)
        {
          contender.HasConfirmed = true;
          return;
        }
      }
    }

    /// <summary>
    /// Registers a participant and creates its contender the first time the empire appears.
    /// AdditionalData packs the role and the group modifiers under separate masks. A new contender
    /// that defends districts triggers a district role refresh.
    /// </summary>
    private void OnParticipantJoined(ref BattleReportAction battleReportAction)
    {
      int empireIndex = battleReportAction.EmpireIndex;
      SimulationEntityGUID entityGuid = battleReportAction.EntityGUID;
      BattleGroupRoleType role = (BattleGroupRoleType)(battleReportAction.AdditionalData & BattleReport.GroupRoleAdditionalDataMask);
      BattleGroupModifiers modifiers = (BattleGroupModifiers)(battleReportAction.AdditionalData & BattleReport.GroupModifierAdditionalDataMask);
      int contenderIndex = this.GetContenderIndex(empireIndex);
      if (contenderIndex < 0)
      {
        PresentationBattleContender newContender = new PresentationBattleContender
        {
          EmpireIndex = battleReportAction.EmpireIndex,
          Role = role,
          Armies = new List<PresentationArmy>(),
          Units = new List<PresentationBattleUnit>(),
          Participants = new List<PresentationParticipant>()
        };
        contenderIndex = this.Contenders.Length;
        this.Contenders.Add(ref newContender);
        if ((modifiers & BattleGroupModifiers.DefendsDistricts) == BattleGroupModifiers.DefendsDistricts)
        {
          this.UpdateDistrictsBattleGroup();
        }
      }
      ref PresentationBattleContender contender = ref this.Contenders.Data[contenderIndex];
      PresentationArmy army = Presentation.PresentationEntityFactoryController.GetArmy(entityGuid);
      if (army != null)
      {
        if (army.SimulationEntityGuid == this.Defender.ArmyGuid)
        {
          // The Preview hide flag is cleared on the defending main army.
          army.SetHiddenByFlag(false, PresentationHideFlags.Preview);
        }
        if (!contender.Armies.Contains(army))
        {
          contender.Armies.Add(army);
        }
      }
      this.UpdateParticipantInfos(ref battleReportAction);
    }

    private void OnUpdateSiegeParticipant(ref BattleReportAction battleReportAction)
    {
      this.UpdateParticipantInfos(ref battleReportAction);
    }

    /// <summary>
    /// Same contender set-up as OnParticipantJoined, but here AdditionalData holds the role alone.
    /// The units are then created over several frames.
    /// </summary>
    private void OnParticipantUnitCreation(ref BattleReportAction battleReportAction)
    {
      int empireIndex = battleReportAction.EmpireIndex;
      SimulationEntityGUID entityGuid = battleReportAction.EntityGUID;
      BattleGroupRoleType role = (BattleGroupRoleType)battleReportAction.AdditionalData;
      int contenderIndex = this.GetContenderIndex(empireIndex);
      if (contenderIndex < 0)
      {
        PresentationBattleContender newContender = new PresentationBattleContender
        {
          EmpireIndex = battleReportAction.EmpireIndex,
          Role = role,
          Armies = new List<PresentationArmy>(5),
          Units = new List<PresentationBattleUnit>(),
          Participants = new List<PresentationParticipant>(7)
        };
        contenderIndex = this.Contenders.Length;
        this.Contenders.Add(ref newContender);
      }
      ref PresentationBattleContender contender = ref this.Contenders.Data[contenderIndex];
      PresentationArmy army = Presentation.PresentationEntityFactoryController.GetArmy(entityGuid);
      if (army != null && !contender.Armies.Contains(army))
      {
        contender.Armies.Add(army);
      }
      this.CreateBattleUnitsFromArmyAsync(army, ref battleReportAction, contenderIndex);
    }

    /// <summary>
    /// Runs when async creation has drained, or at once for an empty unit list. For the main
    /// attacking or defending army during confirmation or participant deployment, it waits the
    /// unstack delay and then posts OrderBattleEndUnstack.
    /// </summary>
    private void OnParticipantUnitCreationCompleted(ref BattleReportAction battleReportAction)
    {
      this.UpdateParticipantInfos(ref battleReportAction);
      if (battleReportAction.ParticipantInfo.ParticipantGUID != this.Attacker.ArmyGuid && battleReportAction.ParticipantInfo.ParticipantGUID != this.Defender.ArmyGuid)
      {
        return;
      }
      if (this.CurrentBattleState == PresentationBattleStatus.WaitingConfirmation || this.CurrentBattleState == PresentationBattleStatus.DeployingParticipants)
      {
        this.DoWaitUnstack(battleReportAction.EmpireIndex, Presentation.PresentationChoreographyController.UnstackWaitDelay, this.OnUnstackShowEnded);
      }
    }

    /// <summary>
    /// The state is checked again because the phase may have ended during the delay.
    /// </summary>
    private void OnUnstackShowEnded(int empireIndex)
    {
      if (this.CurrentBattleState == PresentationBattleStatus.WaitingConfirmation || this.CurrentBattleState == PresentationBattleStatus.DeployingParticipants)
      {
        SandboxManager.PostOrder(new OrderBattleEndUnstack(this.BattleGuid, empireIndex));
      }
    }

    /// <summary>
    /// BattleUnitInfo[0] describes the unit leaving and [1] the unit replacing it. A cursor on the
    /// old unit moves to the new one.
    /// </summary>
    private void OnUnitSwapped(ref BattleReportAction battleReportAction)
    {
      bool wasSelected = false;
      BattleUnitCursor battleUnitCursor = Presentation.PresentationCursorController.CurrentCursor as BattleUnitCursor;
      if (battleUnitCursor != null && battleReportAction.BattleUnitInfo[0].BattleUnitGuid == battleUnitCursor.BattleUnitGuid)
      {
        wasSelected = true;
      }
      int contenderIndex = this.GetContenderIndex(battleReportAction.EmpireIndex);
      ref PresentationBattleContender contender = ref this.Contenders.Data[contenderIndex];
      this.RemoveBattleUnit(ref battleReportAction.BattleUnitInfo[0], ref contender);
      PresentationBattleUnit battleUnit = this.CreateBattleUnit(ref battleReportAction.BattleUnitInfo[1], ref contender);
      this.CreatePresentationUnit(battleUnit);
      if (wasSelected)
      {
        battleUnitCursor.ChangeSelectedBattleUnit(battleUnit);
      }
      battleUnit.UpdatePawnsVisibility();
      this.PlayUnitSwapFeedback(battleUnit.WorldPosition.ToTileIndex());
    }

    /// <summary>
    /// Creates the contender if needed and builds its units from the action synchronously.
    /// </summary>
    private void OnContenderJoined(ref BattleReportAction battleReportAction)
    {
      BattleGroupRoleType role = (BattleGroupRoleType)(battleReportAction.AdditionalData & BattleReport.GroupRoleAdditionalDataMask);
      BattleGroupModifiers modifiers = (BattleGroupModifiers)(battleReportAction.AdditionalData & BattleReport.GroupModifierAdditionalDataMask);
      int contenderIndex = this.GetContenderIndex(battleReportAction.EmpireIndex);
      if (contenderIndex < 0)
      {
        PresentationBattleContender newContender = new PresentationBattleContender
        {
          EmpireIndex = battleReportAction.EmpireIndex,
          Role = role,
          Armies = new List<PresentationArmy>(),
          Units = new List<PresentationBattleUnit>(),
          Participants = new List<PresentationParticipant>()
        };
        contenderIndex = this.Contenders.Length;
        this.Contenders.Add(ref newContender);
        if ((modifiers & BattleGroupModifiers.DefendsDistricts) == BattleGroupModifiers.DefendsDistricts)
        {
          this.UpdateDistrictsBattleGroup();
        }
      }
      ref PresentationBattleContender contender = ref this.Contenders.Data[contenderIndex];
      this.CreateBattleUnits(ref battleReportAction, ref contender);
    }

    /// <summary>
    /// Adds the unit unless it already exists or is still queued for async creation, so no unit is
    /// created twice.
    /// </summary>
    private void OnUnitJoined(ref BattleReportAction battleReportAction)
    {
      int contenderIndex = this.GetContenderIndex(battleReportAction.EmpireIndex);
      ref PresentationBattleContender contender = ref this.Contenders.Data[contenderIndex];
      ref BattleReportUnitInfo unitInfo = ref battleReportAction.BattleUnitInfo[0];
      if (contender.ContainsBattleUnit(unitInfo.BattleUnitGuid))
      {
        return;
      }
      int length = this.asyncUnitsToCreate.Length;
      for (int i = 0; i < length; i++)
      {
        int battleReportUnitInfoIndex = this.asyncUnitsToCreate.Data[i].BattleReportUnitInfoIndex;
        SimulationEntityGUID pendingBattleUnitGuid = this.asyncUnitCreationBattleReportAction.BattleUnitInfo[battleReportUnitInfoIndex].BattleUnitGuid;
        if (unitInfo.BattleUnitGuid == pendingBattleUnitGuid)
        {
          return;
        }
      }
      this.CreateBattleUnits(ref battleReportAction, ref contender);
      if (this.TryGetBattleUnit(unitInfo.BattleUnitGuid, out PresentationBattleUnit battleUnit))
      {
        battleUnit.UpdatePawnsVisibility();
      }
    }

    /// <summary>
    /// AdditionalData gives the role: Attacker refills the attacker area and any other value
    /// refills the defender area. The old area's debug hexagons are cleared before the refill.
    /// </summary>
    private void OnReportDeploymentZone(ref BattleReportAction battleReportAction)
    {
      BattleGroupRoleType role = (BattleGroupRoleType)battleReportAction.AdditionalData;
      if (role == BattleGroupRoleType.Attacker)
      {
        if (this.Arena.AttackerDeploymentArea == null)
        {
          this.Arena.AttackerDeploymentArea = new CustomTileIndexArea();
        }
        this.ResetDeploymentAreaFeedback(BattleGroupRoleType.Attacker);
        this.Arena.AttackerDeploymentArea.Clear();
        this.Arena.AttackerDeploymentArea.AddRange(battleReportAction.BattleArenaTileIndexes);
        this.SetDeploymentAreaFeedback(ref this.Attacker, true, role);
        return;
      }
      if (this.Arena.DefenderDeploymentArea == null)
      {
        this.Arena.DefenderDeploymentArea = new CustomTileIndexArea();
      }
      this.ResetDeploymentAreaFeedback(BattleGroupRoleType.Defender);
      this.Arena.DefenderDeploymentArea.Clear();
      this.Arena.DefenderDeploymentArea.AddRange(battleReportAction.BattleArenaTileIndexes);
      this.SetDeploymentAreaFeedback(ref this.Defender, true, role);
    }

    private void OnEndUnstack(ref BattleReportAction battleReportAction)
    {
    }

    /// <summary>
    /// Marks the contender's deployment as ended and refreshes pawn visibility of all its units.
    /// </summary>
    private void OnEndDeployment(ref BattleReportAction battleReportAction)
    {
      int contenderIndex = this.GetContenderIndex(battleReportAction.EmpireIndex);
      if (contenderIndex < 0)
      {
        return;
      }
      ref PresentationBattleContender contender = ref this.Contenders.Data[contenderIndex];
      contender.DeploymentEnded = true;
      int count = contender.Units.Count;
      for (int i = 0; i < count; i++)
      {
        PresentationBattleUnit battleUnit = contender.Units[i];
        if (battleUnit != null)
        {
          battleUnit.UpdatePawnsVisibility();
        }
      }
    }

    /// <summary>
    /// Posts the local empire's unstack acknowledgement; the action's fields are not read.
    /// </summary>
    private void OnUnstackAcknowledge(ref BattleReportAction battleReportAction)
    {
      this.orderBattleUnstackAcknowledge.EmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
      SandboxManager.PostOrder(this.orderBattleUnstackAcknowledge);
    }

    /// <summary>
    /// Ends deployment presentation: deployment areas are hidden, pawn visibility is refreshed and
    /// the local empire acknowledges.
    /// </summary>
    private void OnDeploymentAcknowledge(ref BattleReportAction battleReportAction)
    {
      this.CurrentBattleState = PresentationBattleStatus.DeploymentAcknowledge;
      this.currentBattleStateTimer.Start();
      Presentation.PresentationBattlePreviewController.OnBattleDeployed(this.BattleGuid);
      this.DisplayDeploymentArea(false, BattleGroupRoleType.None);
      int length = this.Contenders.Length;
      for (int i = 0; i < length; i++)
      {
        ref PresentationBattleContender contender = ref this.Contenders.Data[i];
        int count = contender.Units.Count;
        for (int j = 0; j < count; j++)
        {
          PresentationBattleUnit battleUnit = contender.Units[j];
          if (battleUnit != null)
          {
            battleUnit.UpdatePawnsVisibility();
          }
        }
      }
      this.orderBattleDeploymentAcknowledge.EmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
      SandboxManager.PostOrder(this.orderBattleDeploymentAcknowledge);
    }

    /// <summary>
    /// Plays a unit move built from the action's goto and teleport children. Opponent moves before
    /// DeploymentAcknowledge are applied without animation. Moves under a BattleResult action
    /// become returns to the army. Capture point changes then play gained or lost feedback for the
    /// first point.
    /// </summary>
    private void OnUnitMove(ref BattleReportAction battleReportAction)
    {
      bool hasSameRole = this.DoesLocalEmpireHaveSameRole(battleReportAction.EmpireIndex);
      BattleReportUnitInfo lastUnitInfo = default(BattleReportUnitInfo);
      this.workingUnitInfos.Clear();
      this.workingAstarResult.Clear();
      // Each goto or teleport child is one path step, and the last one names the unit that moves.
      for (int i = 0; i < battleReportAction.ChildrenCount; i++)
      {
        ref BattleReportAction childAction = ref battleReportAction.Children[i];
        if (childAction.Type == BattleReportActionTypes.BattleUnitGoto || childAction.Type == BattleReportActionTypes.BattleUnitTeleport)
        {
          ref BattleReportUnitInfo unitInfo = ref childAction.BattleUnitInfo[0];
          // The step's TransitionFlags come from the child's AdditionalData.
          this.workingAstarResult.Add(unitInfo.WorldPosition.ToTileIndex(), FixedPoint.Zero, 1, (TransitionFlags)childAction.AdditionalData, DestinationFlags.Passable | DestinationFlags.Stoppable);
          this.workingUnitInfos.Add(ref unitInfo);
          lastUnitInfo = unitInfo;
        }
      }
      // With no steps there is nothing to animate, so the order is acknowledged at once.
      if (this.workingAstarResult.StepCount == 0)
      {
        Diagnostics.LogWarning($"OnUnitMove skipped for #{lastUnitInfo.BattleUnitGuid} due to empty workingPath result.");
        this.OnBattleOrderEnded(battleReportAction.BattleOrderIndex);
        return;
      }
      if (!this.TryGetBattleUnit(lastUnitInfo.BattleUnitGuid, out PresentationBattleUnit battleUnit))
      {
        Diagnostics.LogWarning($"OnUnitMove skipped for #{lastUnitInfo.BattleUnitGuid} due to invalid battleUnit.");
        this.OnBattleOrderEnded(battleReportAction.BattleOrderIndex);
        return;
      }
      // Before DeploymentAcknowledge, opponent moves are not shown step by step; the unit is
      // placed directly on the final step.
      if (this.CurrentBattleState < PresentationBattleStatus.DeploymentAcknowledge && !hasSameRole)
      {
        BattleReportUnitInfo battleUnitInfo = battleUnit.BattleUnitInfo;
        battleUnitInfo.WorldPosition = new WorldPosition(this.workingAstarResult.Steps[this.workingAstarResult.StepCount - 1].TileIndex);
        battleUnit.SetBattleUnitInfo(ref battleUnitInfo, -1);
        this.OnBattleOrderEnded(battleReportAction.BattleOrderIndex);
        return;
      }
      // Positive order indices are queued on the unit.
      if (battleReportAction.BattleOrderIndex > 0)
      {
        battleUnit.EnqueueBattleOrderIndex(battleReportAction.BattleOrderIndex);
        // For empires that delay battle actions, the forced delay adds travel time: steps ×
        // (hexagon column spacing × terrain scale) ÷ speed. Example: 3 steps, spacing 2 and speed
        // 4 add 1.5 s.
        if (!this.useAutomatedChoreographyTimescale && Snapshots.GameSnapshot.PresentationData.EmpireInfo[battleUnit.EmpireIndex].DelayActionInBattle)
        {
          float additionalDelay = 0f;
          UnitMovementType movementType = battleUnit.GetMovementType(ref this.workingAstarResult);
          if (movementType != UnitMovementType.None)
          {
            float movementSpeed = battleUnit.Definition.GetMovementSpeed(movementType);
            float tileDistance = Cyrotor.Mercury.Terrain.HexagonMath.ColAxis.x * Cyrotor.Mercury.Terrain.TerrainHexagonMath.TerrainUniformScale;
            additionalDelay = this.workingAstarResult.StepCount * tileDistance / movementSpeed;
          }
          this.StartDelayActionForcedTimer(additionalDelay);
        }
      }
      // Under a BattleResult action, the move is a return to the army, and
      // BattleUnit_OnReturnToArmyFinished runs when it ends.
      if (this.initialActionType != BattleReportActionTypes.BattleResult)
      {
        battleUnit.StartMove(ref this.workingAstarResult, this.workingUnitInfos);
      }
      else
      {
        battleUnit.DoStartReturnToArmy(ref this.workingAstarResult, this.workingUnitInfos, this.BattleUnit_OnReturnToArmyFinished);
      }
      // Only the first capture point in the action drives the feedback.
      if (this.TryUpdateCapturePoints(ref battleReportAction))
      {
        ref BattleCapturePoint capturePoint = ref battleReportAction.CapturePoints[0];
        if (Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex == capturePoint.OwnerEmpireIndex)
        {
          int feedbackId = this.PlayCapturePointGainedFeedback(capturePoint.Position.ToTileIndex());
          // The gained feedback fades after 1 s, and any lost-point feedback still playing stops
          // at once.
          Presentation.PresentationTileFeedbackController.StopFeedback(ref feedbackId, 1f);
          Presentation.PresentationTileFeedbackController.StopFeedback(ref this.flagLostFxIndex, 0f);
        }
        else
        {
          this.flagLostFxIndex = this.PlayCapturePointLostFeedback(capturePoint.Position.ToTileIndex());
          // A lost point now owned by the defender group fades after 1 s. Other lost-point
          // feedback keeps playing until stopped.
          if (capturePoint.OwnerGroup == BattleGroupRoleType.Defender)
          {
            Presentation.PresentationTileFeedbackController.StopFeedback(ref this.flagLostFxIndex, 1f);
          }
        }
        this.UpdateCapturePointsColor();
      }
    }

    /// <summary>
    /// Sets or clears the flag visual on channel 1 of each capture point and recolors it for its
    /// owner. The visuals and Arena.CapturePoints are paired by index.
    /// </summary>
    private void UpdateCapturePointsOwnerLevelBuild(bool showOwner, HgFxAnchorComponent.EventNameEnum eventName)
    {
      AssetReferenceRepositoryRequest request = AssetReferenceRepositoryRequest.Create(ref PresentationBattle.CapturePointAssetReferenceDatabaseName);
      request.CapturePointType = PresentationEntityLevelBuildEnums.CapturePointType.Flag;
      request.EventName = eventName;
      int count = (this.PresentationCapturePoints != null) ? this.PresentationCapturePoints.Length : 0;
      for (int i = 0; i < count; i++)
      {
        int ownerEmpireIndex = this.Arena.CapturePoints[i].OwnerEmpireIndex;
        if (showOwner)
        {
          this.PresentationCapturePoints[i].SetChannel(1, ref request, default(HgFxAnchorComponent.RenderModeEnum), false);
        }
        else
        {
          this.PresentationCapturePoints[i].ClearChannel(1);
        }
        this.PresentationCapturePoints[i].SetColor(true, ownerEmpireIndex, eventName);
      }
    }

    private void UpdateCapturePointsColor()
    {
      int count = (this.PresentationCapturePoints != null) ? this.PresentationCapturePoints.Length : 0;
      for (int i = 0; i < count; i++)
      {
        int ownerEmpireIndex = this.Arena.CapturePoints[i].OwnerEmpireIndex;
        this.PresentationCapturePoints[i].SetColor(true, ownerEmpireIndex, HgFxAnchorComponent.EventNameEnum.Selected);
      }
    }

    /// <summary>
    /// Clears both channels and destroys each point's GameObject, then stops the lost-point
    /// feedback.
    /// </summary>
    private void DestroyPresentationCapturePoints()
    {
      int count = (this.PresentationCapturePoints != null) ? this.PresentationCapturePoints.Length : 0;
      for (int i = 0; i < count; i++)
      {
        this.PresentationCapturePoints[i]?.ClearChannel(0);
        this.PresentationCapturePoints[i]?.ClearChannel(1);
        UnityEngine.Object.Destroy(this.PresentationCapturePoints[i].gameObject);
      }
      this.PresentationCapturePoints = null;
      Presentation.PresentationTileFeedbackController.StopFeedback(ref this.flagLostFxIndex, 0f);
    }

    /// <summary>
    /// Makes sure the unit exists, then applies the confirmed info and arena position and plays the
    /// deployed feedback. The tutorial is notified for the local empire viewing this battle. The
    /// unit is selected when the UI setting asks for it and its contender is not under forced AI.
    /// </summary>
    private void OnUnitConfirmDeployment(ref BattleReportAction battleReportAction)
    {
      int contenderIndex = this.GetContenderIndex(battleReportAction.EmpireIndex);
      ref PresentationBattleContender contender = ref this.Contenders.Data[contenderIndex];
      ref BattleReportUnitInfo unitInfo = ref battleReportAction.BattleUnitInfo[0];
      if (!contender.ContainsBattleUnit(unitInfo.BattleUnitGuid))
      {
        this.CreateBattleUnits(ref battleReportAction, ref contender);
      }
      if (!this.TryGetBattleUnit(unitInfo.BattleUnitGuid, out PresentationBattleUnit battleUnit))
      {
        return;
      }
      battleUnit.SetBattleUnitInfo(ref unitInfo, -1);
      battleUnit.UpdatePawnsVisibility();
      battleUnit.PresentationBattle.Arena.SetUnitAt(unitInfo.WorldPosition, battleUnit, false);
      BattleReportCursor battleReportCursor = Presentation.PresentationCursorController.CurrentCursor as BattleReportCursor;
      if (battleReportCursor != null)
      {
        int localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
        if (battleReportCursor.BattleGuid == this.BattleGuid && battleReportAction.EmpireIndex == localEmpireIndex)
        {
          Presentation.PresentationTutorialController?.OnCompletionActionCallback(TutorialCompletionActionType.BattleUnitDeployed, this.BattleGuid, true);
        }
      }
      this.PlayUnitDeployedFeedback(battleUnit.WorldPosition.ToTileIndex());
      if (Services.GetService<IUISettingsService>().SelectDeployedUnit && battleUnit.EmpireIndex == Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex && !this.Contenders.Data[contenderIndex].ForceAIControl)
      {
        Presentation.PresentationCursorController.ChangeToBattleReportUnitCursor(battleUnit);
      }
    }

    /// <summary>
    /// Sets facing for the attack child, with a district in battle taking priority over the
    /// defending unit. Does nothing when there are fewer than two children or the attack child has
    /// fewer than two unit infos.
    /// </summary>
    private void OnUnitMoveAndAttack(ref BattleReportAction battleReportAction)
    {
      if (battleReportAction.ChildrenCount <= 1)
      {
        return;
      }
      ref BattleReportAction attackAction = ref battleReportAction.Children[1];
      if (attackAction.BattleUnitInfo.Length <= 1)
      {
        return;
      }
      ref BattleReportUnitInfo attackerInfo = ref attackAction.BattleUnitInfo[0];
      ref BattleReportUnitInfo defenderInfo = ref attackAction.BattleUnitInfo[1];
      if (!this.TryGetBattleUnit(attackerInfo.BattleUnitGuid, out PresentationBattleUnit attacker))
      {
        return;
      }
      attacker.EnqueueBattleOrderIndex(attackerInfo.LockedByBattleOrderIndex);
      if (attackAction.DistrictInfo != null && attackAction.DistrictInfo.Length != 0)
      {
        ref BattleReportDistrictInfo districtInfo = ref attackAction.DistrictInfo[0];
        if (this.PresentationDistrictsInBattle.TryGet(districtInfo.SimulationEntityGUID, out PresentationDistrict district))
        {
          attacker.PresentationUnit.IsMoveAndAttack = true;
          attacker.PresentationUnit.EnemyToFace = null;
          attacker.PresentationUnit.PositionToFace = district.WorldPosition;
          return;
        }
      }
      if (this.TryGetBattleUnit(defenderInfo.BattleUnitGuid, out PresentationBattleUnit defender))
      {
        attacker.PresentationUnit.IsMoveAndAttack = true;
        attacker.PresentationUnit.EnemyToFace = defender.PresentationUnit;
        attacker.PresentationUnit.PositionToFace = WorldPosition.Invalid;
      }
    }

    /// <summary>
    /// Checks and starts an attack. The attacker's standing tile is the end of its current path, or
    /// the step before the end when the path ends on the target. AdditionalData holds the target
    /// GUID: a matching defender unit is attacked, otherwise a matching district. Range and
    /// position mismatches are logged but do not stop the attack.
    /// </summary>
    private void OnUnitAttack(ref BattleReportAction battleReportAction)
    {
      WorldPosition attackerPosition = WorldPosition.Invalid;
      WorldPosition targetPosition = WorldPosition.Invalid;
      ref BattleReportUnitInfo attackerInfo = ref battleReportAction.BattleUnitInfo[0];
      ref BattleReportUnitInfo defenderInfo = ref battleReportAction.BattleUnitInfo[1];
      if (!this.TryGetBattleUnit(attackerInfo.BattleUnitGuid, out PresentationBattleUnit attacker))
      {
        Diagnostics.LogError($"OnUnitAttack in battle #{this.BattleGuid} failed: cannot find attacker BattleUnit #{attackerInfo.BattleUnitGuid}");
        return;
      }
      attackerPosition = attacker.WorldPosition;
      PresentationBattleUnit defender = null;
      if (defenderInfo.BattleUnitGuid.IsValid)
      {
        if (!this.TryGetBattleUnit(defenderInfo.BattleUnitGuid, out defender))
        {
          Diagnostics.LogError($"OnUnitAttack in battle #{this.BattleGuid} failed: cannot find defender BattleUnit #{defenderInfo.BattleUnitGuid}");
          return;
        }
        targetPosition = defender.WorldPosition;
      }
      PresentationDistrict district = null;
      if (battleReportAction.DistrictInfo != null)
      {
        if (battleReportAction.DistrictInfo.Length != 1)
        {
          Diagnostics.LogError($"OnUnitAttack in battle #{this.BattleGuid} failed: Units can only attack one district at a time, DistrictInfo array length = {battleReportAction.DistrictInfo.Length}");
          return;
        }
        ref BattleReportDistrictInfo districtInfo = ref battleReportAction.DistrictInfo[0];
        if (districtInfo.SimulationEntityGUID.IsValid)
        {
          if (this.PresentationDistrictsInBattle.TryGet(districtInfo.SimulationEntityGUID, out district))
          {
            if (defender != null && targetPosition != district.WorldPosition)
            {
              Diagnostics.LogError($"OnUnitAttack in battle #{this.BattleGuid} failed: defender BattleUnit #{defenderInfo.BattleUnitGuid} and BattleDistrict #{battleReportAction.DistrictInfo[0].SimulationEntityGUID} must have same position ({targetPosition}/{district.WorldPosition})");
            }
            if (districtInfo.WorldPosition != district.WorldPosition)
            {
              Diagnostics.LogError($"OnUnitAttack in battle #{this.BattleGuid} failed: PresentationDistrict #{district.SimulationEntityGuid} and BattleReport DistrictInfo with the same GUID should have same position ({district.WorldPosition}/{districtInfo.WorldPosition})");
            }
          }
          targetPosition = districtInfo.WorldPosition;
        }
      }
      // Example: for a path A→B→C with the target on C, the attacker stands on B.
      if (attacker.Path.StepCount > 0)
      {
        int lastStepIndex = attacker.Path.StepCount - 1;
        attackerPosition = new WorldPosition(attacker.Path.Steps[lastStepIndex].TileIndex);
        if (attackerPosition == targetPosition)
        {
          int previousStepIndex = lastStepIndex - 1;
          attackerPosition = new WorldPosition(attacker.Path.Steps[previousStepIndex].TileIndex);
        }
      }
      if (attackerPosition != attackerInfo.WorldPosition)
      {
        Diagnostics.LogError($"OnUnitAttack in battle #{this.BattleGuid} attacker #{attackerInfo.BattleUnitGuid} invalid position: ({attackerInfo.WorldPosition}/{attacker.WorldPosition}/{attackerPosition})");
      }
      attacker.EnqueueBattleOrderIndex(attackerInfo.LockedByBattleOrderIndex);
      bool attackHandled = false;
      SimulationEntityGUID targetGuid = (SimulationEntityGUID)(ulong)battleReportAction.AdditionalData;
      if (defender != null)
      {
        if (defenderInfo.BattleUnitGuid == targetGuid)
        {
          int attackRange = (int)attacker.BattleUnitInfo.AttackRange;
          int distance = attackerPosition.GetDistance(targetPosition);
          // The distance must lie between 1 and AttackRange inclusive.
          if (distance <= 0 || distance > attackRange)
          {
            Diagnostics.LogError($"OnUnitAttack in battle #{this.BattleGuid} attacker #{attackerInfo.BattleUnitGuid} with invalid range (dist: {distance} range: {attackRange}): ({attackerInfo.WorldPosition}/{attacker.WorldPosition}) attacking #{defenderInfo.BattleUnitGuid}({defenderInfo.WorldPosition}/{defender.WorldPosition}) at {attackerPosition}");
          }
          int battleOrderIndex = battleReportAction.BattleOrderIndex;
          attacker.AttackUnit(ref attackerInfo, ref defenderInfo, attackerPosition, battleOrderIndex);
          attackHandled = true;
        }
        else
        {
          // The defender is not the target here, so only its info is refreshed.
          defender.SetBattleUnitInfo(ref defenderInfo, -1);
        }
      }
      if (battleReportAction.DistrictInfo != null)
      {
        ref BattleReportDistrictInfo attackedDistrictInfo = ref battleReportAction.DistrictInfo[0];
        if (district != null)
        {
          this.OnDistrictInfoChanged(ref attackedDistrictInfo, district);
        }
        if (!attackHandled && attackedDistrictInfo.SimulationEntityGUID == targetGuid)
        {
          int attackBattleOrderIndex = battleReportAction.BattleOrderIndex;
          attacker.AttackDistrict(ref attackerInfo, targetPosition, attackerPosition, attackBattleOrderIndex);
          attackHandled = true;
        }
      }
      if (!attackHandled)
      {
        Diagnostics.LogError("Unsupported attack type");
      }
      // Forced delay for this attack uses StepCount - 1 steps of travel time.
      if (Snapshots.GameSnapshot.PresentationData.EmpireInfo[attacker.EmpireIndex].DelayActionInBattle)
      {
        float additionalDelay = 0f;
        UnitMovementType movementType = attacker.GetMovementType(ref attacker.Path);
        if (movementType != UnitMovementType.None && attacker.Path.StepCount > 0)
        {
          float movementSpeed = attacker.Definition.GetMovementSpeed(movementType);
          float tileDistance = Cyrotor.Mercury.Terrain.HexagonMath.ColAxis.x * Cyrotor.Mercury.Terrain.TerrainHexagonMath.TerrainUniformScale;
          additionalDelay = (attacker.Path.StepCount - 1) * tileDistance / movementSpeed;
        }
        this.StartDelayActionForcedTimer(additionalDelay);
      }
    }

    /// <summary>
    /// Hands the action to the matching artillery strike and clears its wait so it can play.
    /// </summary>
    private void OnArtilleryStrike(ref BattleReportAction battleReportAction)
    {
      Presentation.PresentationArtilleryStrikeController.TryGetArtilleryStrike(battleReportAction.EntityGUID, out PresentationArtilleryStrike artilleryStrike);
      artilleryStrike.ArtilleryStrikeBattleReportAction = battleReportAction;
      artilleryStrike.WaitingForBattleAction = false;
    }

    /// <summary>
    /// A nuclear strike is applied at once as a strike hit.
    /// </summary>
    private void OnNuclearStrike(ref BattleReportAction battleReportAction)
    {
      this.OnStrikeHit(ref battleReportAction);
    }

    /// <summary>
    /// Hands the action to the matching air strike and clears its wait.
    /// </summary>
    private void OnAirStrike(ref BattleReportAction battleReportAction)
    {
      Presentation.PresentationAirStrikeReportController.TryGetAirStrike(battleReportAction.EntityGUID, out PresentationAirStrike airStrike);
      airStrike.AirStrikeBattleReportAction = battleReportAction;
      airStrike.WaitingForBattleAction = false;
    }

    /// <summary>
    /// Missile strikes use the air strike controller in the same way as OnAirStrike.
    /// </summary>
    private void OnMissileStrike(ref BattleReportAction battleReportAction)
    {
      Presentation.PresentationAirStrikeReportController.TryGetAirStrike(battleReportAction.EntityGUID, out PresentationAirStrike airStrike);
      airStrike.AirStrikeBattleReportAction = battleReportAction;
      airStrike.WaitingForBattleAction = false;
    }

    /// <summary>
    /// Clears the air strike's wait without giving it an action.
    /// </summary>
    private void OnDogfightLost(ref BattleReportAction battleReportAction)
    {
      Presentation.PresentationAirStrikeReportController.TryGetAirStrike(battleReportAction.EntityGUID, out PresentationAirStrike airStrike);
      airStrike.WaitingForBattleAction = false;
    }

    private void OnUnitGoto(ref BattleReportAction battleReportAction)
    {
    }

    /// <summary>
    /// Teleports the unit. A non-negative AdditionalData is a direction the unit is turned to
    /// instantly.
    /// </summary>
    private void OnUnitTeleport(ref BattleReportAction battleReportAction)
    {
      ref BattleReportUnitInfo unitInfo = ref battleReportAction.BattleUnitInfo[0];
      if (!this.TryGetBattleUnit(unitInfo.BattleUnitGuid, out PresentationBattleUnit battleUnit))
      {
        return;
      }
      if (battleUnit.PresentationUnit == null)
      {
        Diagnostics.LogError($"Presentation Battle {this.BattleGuid}: Presentation unit is null for {battleUnit.SimulationEntityGuid}.");
        return;
      }
      battleUnit.TeleportToPosition(ref unitInfo);
      if (battleReportAction.AdditionalData >= 0)
      {
        Direction direction = (Direction)battleReportAction.AdditionalData;
        battleUnit.PresentationUnit.DoRotateToDirection(direction, FormationMoveBehaviour.Teleport, null);
      }
    }

    /// <summary>
    /// None selects every contender; any other role selects only contenders with that role.
    /// </summary>
    private void DoMakeUnitsFaceOtherSide(BattleGroupRoleType group, FormationMoveBehaviour moveType = FormationMoveBehaviour.MoveToDummyFormation)
    {
      int length = this.Contenders.Length;
      for (int i = 0; i < length; i++)
      {
        ref PresentationBattleContender contender = ref this.Contenders.Data[i];
        if (contender.Role != group && group != BattleGroupRoleType.None)
        {
          continue;
        }
        List<PresentationBattleUnit> units = contender.Units;
        int count = units.Count;
        for (int j = 0; j < count; j++)
        {
          PresentationBattleUnit battleUnit = units[j];
          Direction direction = this.GetBattleDirection(battleUnit);
          battleUnit.PresentationUnit.DoRotateToDirection(direction, moveType, null);
        }
      }
    }

    /// <summary>
    /// Starts a round. At three rounds per turn, round 7 is turn 2. Unit infos are refreshed, and
    /// on the very first round each unit runs its neighbour update ending with the
    /// end-of-deployment choreography, teleporting when the battle was loaded in progress.
    /// </summary>
    private void OnNewRound(ref BattleReportAction battleReportAction)
    {
      this.CurrentRound = battleReportAction.AdditionalData;
      this.CurrentTurn = this.CurrentRound / 3;
      this.CurrentBattleState = PresentationBattleStatus.ContenderRound;
      this.currentBattleStateTimer.Stop();
      int length = battleReportAction.BattleUnitInfo.Length;
      for (int i = 0; i < length; i++)
      {
        ref BattleReportUnitInfo unitInfo = ref battleReportAction.BattleUnitInfo[i];
        if (this.TryGetBattleUnit(unitInfo.BattleUnitGuid, out PresentationBattleUnit battleUnit))
        {
          battleUnit.SetBattleUnitInfo(ref unitInfo, -1);
          battleUnit.CheckPawnCountValidity();
          if (this.CurrentTurn == 0 && this.CurrentRound == 0)
          {
            FormationMoveBehaviour moveBehaviour = this.wasLoadedInProgress ? FormationMoveBehaviour.Teleport : default(FormationMoveBehaviour);
            battleUnit.PresentationUnit.DoOnNeighbourChanged(null, true, moveBehaviour, null, null, battleUnit.TriggerEndDeploymentChoreography);
          }
        }
      }
    }

    /// <summary>
    /// Starts one empire's round and releases the battle preview. When coming straight from
    /// Started, armies are also hidden, pawns refreshed and units turned toward their enemies.
    /// </summary>
    private void OnStartEmpireRound(ref BattleReportAction battleReportAction)
    {
      this.IsWaitingForEndOfRound = false;
      PresentationBattleStatus previousBattleState = this.CurrentBattleState;
      this.CurrentBattleState = PresentationBattleStatus.ContenderRound;
      this.currentBattleStateTimer.Stop();
      this.CurrentPlayingEmpireIndex = battleReportAction.EmpireIndex;
      Presentation.PresentationBattlePreviewController.ReleasePresentationBattlePreview(this.Attacker.ArmyGuid, this.GetDefenderGuid(), false);
      if (battleReportAction.BattleUnitInfo != null)
      {
        int length = battleReportAction.BattleUnitInfo.Length;
        for (int i = 0; i < length; i++)
        {
          ref BattleReportUnitInfo unitInfo = ref battleReportAction.BattleUnitInfo[i];
          if (this.TryGetBattleUnit(unitInfo.BattleUnitGuid, out PresentationBattleUnit battleUnit))
          {
            battleUnit.SetBattleUnitInfo(ref unitInfo, -1);
            battleUnit.CheckPawnCountValidity();
          }
        }
      }
      if (previousBattleState != PresentationBattleStatus.Started)
      {
        return;
      }
      this.SetAllArmiesHiddenByBattle(true);
      for (int j = 0; j < this.Contenders.Length; j++)
      {
        ref PresentationBattleContender contender = ref this.Contenders.Data[j];
        int count = contender.Units.Count;
        for (int k = 0; k < count; k++)
        {
          PresentationBattleUnit contenderUnit = contender.Units[k];
          if (contenderUnit != null)
          {
            contenderUnit.UpdatePawnsVisibility();
          }
        }
      }
      this.OnUnitsNeighbourhoodSet();
    }

    /// <summary>
    /// Turns each unit that has a presentation unit toward the enemy GetEnemyToFace returns, if
    /// any. Formations teleport when the battle was loaded in progress.
    /// </summary>
    private void OnUnitsNeighbourhoodSet()
    {
      FormationMoveBehaviour moveBehaviour = this.wasLoadedInProgress ? FormationMoveBehaviour.Teleport : default(FormationMoveBehaviour);
      for (int i = this.AllUnits.Count - 1; i >= 0; i--)
      {
        PresentationBattleUnit battleUnit = this.AllUnits[i];
        if (battleUnit.PresentationUnit != null)
        {
          PresentationUnit enemyToFace = battleUnit.PresentationUnit.GetEnemyToFace(null, false, null);
          if (enemyToFace != null)
          {
            battleUnit.PresentationUnit.DoOnNeighbourChanged(null, true, moveBehaviour, enemyToFace, null, null);
          }
        }
      }
    }

    /// <summary>
    /// No empire plays until the next StartEmpireRound. Meanwhile IsActionInProgress waits for
    /// blocking unit actions.
    /// </summary>
    private void OnEndEmpireRound(ref BattleReportAction battleReportAction)
    {
      this.IsWaitingForEndOfRound = true;
      this.CurrentPlayingEmpireIndex = -1;
    }

    private void OnUpdateBattleUnits(ref BattleReportAction battleReportAction)
    {
      for (int i = 0; i < battleReportAction.BattleUnitInfo.Length; i++)
      {
        ref BattleReportUnitInfo unitInfo = ref battleReportAction.BattleUnitInfo[i];
        if (this.TryGetBattleUnit(unitInfo.BattleUnitGuid, out PresentationBattleUnit battleUnit))
        {
          battleUnit.SetBattleUnitInfo(ref unitInfo, -1);
          battleUnit.UpdatePawnsVisibility();
        }
      }
    }

    /// <summary>
    /// Updates only the locking order index, in place through BattleUnitInfoRef.
    /// </summary>
    private void OnUpdateBattleUnitsLockingOrderIndex(ref BattleReportAction battleReportAction)
    {
      for (int i = 0; i < battleReportAction.BattleUnitInfo.Length; i++)
      {
        ref BattleReportUnitInfo unitInfo = ref battleReportAction.BattleUnitInfo[i];
        if (this.TryGetBattleUnit(unitInfo.BattleUnitGuid, out PresentationBattleUnit battleUnit))
        {
          battleUnit.BattleUnitInfoRef.LockedByBattleOrderIndex = unitInfo.LockedByBattleOrderIndex;
        }
      }
    }

    /// <summary>
    /// AdditionalData 0 sets the attacker's main army; any other value sets the defender's.
    /// </summary>
    private void OnUpdateBattleGroupMainArmy(ref BattleReportAction battleReportAction)
    {
      if (battleReportAction.AdditionalData == 0)
      {
        this.Attacker.ArmyGuid = battleReportAction.EntityGUID;
        return;
      }
      this.Defender.ArmyGuid = battleReportAction.EntityGUID;
    }

    private void OnEndUnitTurn(ref BattleReportAction battleReportAction)
    {
      for (int i = 0; i < battleReportAction.BattleUnitInfo.Length; i++)
      {
        ref BattleReportUnitInfo unitInfo = ref battleReportAction.BattleUnitInfo[i];
        if (this.TryGetBattleUnit(unitInfo.BattleUnitGuid, out PresentationBattleUnit battleUnit))
        {
          battleUnit.SetBattleUnitInfo(ref unitInfo, -1);
          battleUnit.UpdatePawnsVisibility();
        }
      }
    }

    /// <summary>
    /// Enters ResultAcknowledge. AdditionalData packs the winner role in its low 16 bits and the
    /// victory type above them; for example (2&lt;&lt;16)|1 gives role 1 and type 2. Units standing
    /// on their participant's tile are hidden.
    /// </summary>
    private void OnBattleResult(ref BattleReportAction battleReportAction)
    {
      this.CurrentBattleState = PresentationBattleStatus.ResultAcknowledge;
      this.currentBattleStateTimer.Start();
      int additionalData = battleReportAction.AdditionalData;
      this.WinnerGroupRole = (BattleGroupRoleType)(additionalData & 0xFFFF);
      this.VictoryType = (BattleVictoryType)(additionalData >> 16);
      int count = this.AllParticipants.Count;
      for (int i = 0; i < count; i++)
      {
        PresentationParticipant participant = this.AllParticipants[i];
        ref ParticipantInfo participantInfo = ref participant.ParticipantInfo;
        WorldPosition participantPosition = participant.WorldPosition;
        int length = participantInfo.BattleReportUnitInfos.Length;
        for (int j = 0; j < length; j++)
        {
          if (this.TryGetBattleUnit(participantInfo.BattleReportUnitInfos[j].BattleUnitGuid, out PresentationBattleUnit battleUnit) && battleUnit.PresentationUnit != null && battleUnit.WorldPosition == participantPosition)
          {
            battleUnit.PresentationUnit.SetVisualStatus(PresentationVisualStatus.Hidden);
          }
        }
      }
    }

    /// <summary>
    /// Ends the battle: armies are restored and shown, and the preview and district roles are
    /// released. Army info is then resynchronized. Destroy follows on the next Synchronize.
    /// </summary>
    private void OnBattleEnded(ref BattleReportAction battleReportAction)
    {
      this.CurrentBattleState = PresentationBattleStatus.Finished;
      this.currentBattleStateTimer.Stop();
      this.CheckEnableArmyAfterBattle();
      this.SetAllArmiesHiddenByBattle(false);
      Presentation.PresentationBattlePreviewController.ReleasePresentationBattlePreview(this.Attacker.ArmyGuid, this.GetDefenderGuid(), true);
      this.ClearDistrictBattleGroup();
      // Auto-resolved battles do not wait for an end of round.
      if (this.battleReport.HasBeenAutoResolve)
      {
        this.IsWaitingForEndOfRound = false;
      }
      Presentation.PresentationEntityFactoryController.SynchronizeArmyInfo(true);
    }

    private void OnBattleResultAcknowledge(ref BattleReportAction battleReportAction)
    {
      this.orderBattleResultAcknowledge.EmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
      SandboxManager.PostOrder(this.orderBattleResultAcknowledge);
    }

    /// <summary>
    /// Starts waiting for the end of the round and posts the local acknowledgement.
    /// </summary>
    private void OnRoundAcknowledge(ref BattleReportAction battleReportAction)
    {
      this.IsWaitingForEndOfRound = true;
      this.orderBattleRoundAcknowledge.EmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
      SandboxManager.PostOrder(this.orderBattleRoundAcknowledge);
    }

    private void OnWaitForTurnBegin(ref BattleReportAction battleReportAction)
    {
      this.CurrentBattleState = PresentationBattleStatus.WaitForTurnBegin;
      this.currentBattleStateTimer.Stop();
    }

    /// <summary>
    /// Applies health to each valid unit that has a presentation unit, updates its pawn count and
    /// signals a UI synchronization point. A unit at zero health or below is removed from AllUnits
    /// and released.
    /// </summary>
    private void OnSetUnitHealth(ref BattleReportAction battleReportAction, bool triggerHitAnimation)
    {
      for (int i = 0; i < battleReportAction.BattleUnitInfo.Length; i++)
      {
        ref BattleReportUnitInfo unitInfo = ref battleReportAction.BattleUnitInfo[i];
        if (unitInfo.BattleUnitGuid.IsValid && this.TryGetBattleUnit(unitInfo.BattleUnitGuid, out PresentationBattleUnit battleUnit) && battleUnit.PresentationUnit != null)
        {
          battleUnit.SetBattleUnitInfo(ref unitInfo, -1);
          battleUnit.PresentationUnit.UpdatePawnsCount();
          Presentation.PresentationChoreographyController.OnUISynchronizationPointReached(SimulationEntityGUID.Zero, battleUnit.SimulationEntityGuid);
          if (unitInfo.HealthRatio <= FixedPoint.Zero)
          {
            this.AllUnits.Remove(battleUnit);
            battleUnit.Release();
          }
        }
      }
    }

    /// <summary>
    /// Resets for a new siege phase. Participant armies are shown, contender flags and unit lists
    /// cleared, units released, rounds reset and deployment areas emptied.
    /// </summary>
    private void OnSiegeContinued(ref BattleReportAction battleReportAction)
    {
      this.SetParticipantArmiesHiddenByBattle(false);
      this.UpdateDistrictsBattleGroup();
      int length = this.Contenders.Length;
      for (int i = 0; i < length; i++)
      {
        ref PresentationBattleContender contender = ref this.Contenders.Data[i];
        contender.Units.Clear();
        contender.ForceAIControl = false;
        contender.DeploymentEnded = false;
        contender.HasConfirmed = false;
      }
      this.Arena.RemoveAllUnitAts();
      this.ReleaseUnits();
      this.WinnerGroupRole = BattleGroupRoleType.None;
      this.VictoryType = default(BattleVictoryType);
      this.CurrentPlayingEmpireIndex = -1;
      this.CurrentRound = -1;
      this.CurrentTurn = -1;
      this.CurrentBattleState = PresentationBattleStatus.Sieging;
      this.ResetDeploymentAreaFeedback(BattleGroupRoleType.Attacker);
      this.ResetDeploymentAreaFeedback(BattleGroupRoleType.Defender);
      this.Arena.AttackerDeploymentArea?.Clear();
      this.Arena.DefenderDeploymentArea?.Clear();
    }

    /// <summary>
    /// Copies the cleaned info onto the matching participant and signals the change.
    /// </summary>
    private void OnParticipantCleaned(ref BattleReportAction battleReportAction)
    {
      SimulationEntityGUID participantGuid = battleReportAction.EntityGUID;
      int contenderIndex = this.GetContenderIndex(battleReportAction.EmpireIndex);
      ref PresentationBattleContender contender = ref this.Contenders.Data[contenderIndex];
      for (int i = 0; i < contender.Participants.Count; i++)
      {
        PresentationParticipant participant = contender.Participants[i];
        if (participant.SimulationEntityGuid == participantGuid)
        {
          battleReportAction.ParticipantInfo.CopyTo(ref participant.ParticipantInfo);
          break;
        }
      }
      this.ParticipantChanged?.Invoke(participantGuid);
    }

    /// <summary>
    /// Removes the participant and its army from the contender, drops it from AllParticipants and
    /// releases it.
    /// </summary>
    private void OnParticipantRemoved(ref BattleReportAction battleReportAction)
    {
      SimulationEntityGUID participantGuid = battleReportAction.EntityGUID;
      int contenderIndex = this.GetContenderIndex(battleReportAction.EmpireIndex);
      ref PresentationBattleContender contender = ref this.Contenders.Data[contenderIndex];
      for (int i = 0; i < contender.Participants.Count; i++)
      {
        PresentationParticipant participant = contender.Participants[i];
        if (participant.SimulationEntityGuid != participantGuid)
        {
          continue;
        }
        int count = contender.Armies.Count;
        for (int j = 0; j < count; j++)
        {
          if (contender.Armies[j].SimulationEntityGuid == participantGuid)
          {
            contender.Armies.RemoveAt(j);
            break;
          }
        }
        contender.Participants.RemoveAt(i);
        this.AllParticipants.Remove(participant);
        participant.Release(PresentationEntity.ReleasePolicy.Default);
      }
      this.ParticipantChanged?.Invoke(participantGuid);
    }

    private void OnUpdateParticipant(ref BattleReportAction battleReportAction)
    {
      this.UpdateParticipantInfos(ref battleReportAction);
      this.RefreshParticipantFeedbacks();
    }

    /// <summary>
    /// Removes each listed unit that has a valid GUID.
    /// </summary>
    private void OnUnitRemoved(ref BattleReportAction battleReportAction)
    {
      int contenderIndex = this.GetContenderIndex(battleReportAction.EmpireIndex);
      ref PresentationBattleContender contender = ref this.Contenders.Data[contenderIndex];
      for (int i = 0; i < battleReportAction.BattleUnitInfo.Length; i++)
      {
        ref BattleReportUnitInfo unitInfo = ref battleReportAction.BattleUnitInfo[i];
        if (unitInfo.BattleUnitGuid.IsValid)
        {
          this.RemoveBattleUnit(ref unitInfo, ref contender);
        }
      }
    }

    /// <summary>
    /// Releases every unit, then empties the list.
    /// </summary>
    private void ReleaseUnits()
    {
      for (int i = 0; i < this.AllUnits.Count; i++)
      {
        this.AllUnits[i].Release();
      }
      this.AllUnits.Clear();
    }

    private void ReleaseParticipants()
    {
      for (int i = 0; i < this.AllParticipants.Count; i++)
      {
        this.AllParticipants[i].Release(PresentationEntity.ReleasePolicy.Default);
      }
      this.AllParticipants.Clear();
    }

    /// <summary>
    /// Releases all battle content and resets the replay state. Choreographies are released before
    /// the units. If a release throws, the lists are emptied without further releases. The report's
    /// action count is zeroed and CurrentActionIndex returns to -1.
    /// </summary>
    private void Clear()
    {
      Presentation.PresentationChoreographyController.ReleaseFights(this.BattleGuid);
      Presentation.PresentationChoreographyController.StopChoreographies(this.BattleGuid);
      Presentation.PresentationChoreographyController.CleanFight(this.BattleGuid);
      Presentation.PresentationChoreographyController.ReleasePresentationChoreographies(this.BattleGuid, false);
      try
      {
        this.Contenders.Clear();
        this.ReleaseUnits();
        this.ReleaseParticipants();
        this.ResetParticipantFeedbacks();
        this.DestroyPresentationCapturePoints();
        this.waitUnstackDatas.Clear();
        this.asyncUnitsToCreate.Clear();
        if (this.asyncPawnDefinitionsToLoad.Length > 0)
        {
          this.asyncPawnDefinitionsToLoad.Clear();
          Presentation.PresentationCoroutineController.StopCoroutinesFrom(this);
        }
      }
      catch (Exception exception)
      {
        Diagnostics.LogException(exception);
        this.Contenders.Clear();
        this.AllUnits.Clear();
        this.AllParticipants.Clear();
        this.waitUnstackDatas.Clear();
        this.asyncUnitsToCreate.Clear();
      }
      if (this.battleReport != null)
      {
        this.battleReport.BattleActionCount = 0;
      }
      this.alreadyExecutedActionIndexes.Clear();
      this.CurrentActionIndex = -1;
      this.CurrentPlayingEmpireIndex = -1;
      this.CurrentRound = -1;
      this.CurrentTurn = -1;
      this.CurrentBattleState = PresentationBattleStatus.Invalid;
      this.currentBattleStateTimer.Stop();
      this.IsWaitingForEndOfRound = false;
    }

    /// <summary>
    /// Final teardown. Like Clear, but it also removes arena marks and deployment feedback and
    /// unsubscribes from LocalEmpireChange. BattleGuid becomes Zero last because the releases above
    /// still use it.
    /// </summary>
    private void Destroy()
    {
      this.CurrentBattleState = PresentationBattleStatus.Destroyed;
      this.currentBattleStateTimer.Stop();
      Presentation.PresentationChoreographyController?.ReleaseFights(this.BattleGuid);
      this.ReleaseUnits();
      this.ReleaseParticipants();
      this.ResetParticipantFeedbacks();
      this.ResetDeploymentAreaFeedbacks();
      this.DestroyPresentationCapturePoints();
      this.ToggleBattleArenaFeedback(false);
      this.waitUnstackDatas.Clear();
      this.asyncUnitsToCreate.Clear();
      if (this.asyncPawnDefinitionsToLoad.Length > 0)
      {
        this.asyncPawnDefinitionsToLoad.Clear();
        Presentation.PresentationCoroutineController.StopCoroutinesFrom(this);
      }
      Presentation.PresentationChoreographyController?.StopChoreographies(this.BattleGuid);
      Presentation.PresentationChoreographyController?.ReleasePresentationChoreographies(this.BattleGuid, false);
      Presentation.PresentationBattleReportController.LocalEmpireChange -= this.OnLocalEmpireChanged;
      this.BattleGuid = SimulationEntityGUID.Zero;
    }

    /// <summary>
    /// Creates battle units for every reported unit synchronously. The first unit matching a loaded
    /// army unit that has pawns, the same definition name and no pending mesh update takes over
    /// that army unit; the others get new units. Each unit gets its deployment look and is turned
    /// instantly toward the battle direction.
    /// </summary>
    private void CreateBattleUnits(ref BattleReportAction battleReport, ref PresentationBattleContender battleContender)
    {
      BattleReportUnitInfo[] battleUnitInfos = battleReport.BattleUnitInfo;
      bool hasSameRole = this.DoesLocalEmpireHaveSameRole(battleContender.EmpireIndex);
      bool armyUnitUsed = false;
      int length = battleUnitInfos.Length;
      for (int i = 0; i < length; i++)
      {
        ref BattleReportUnitInfo unitInfo = ref battleUnitInfos[i];
        PresentationArmy army = Presentation.PresentationEntityFactoryController.GetArmy(unitInfo.ArmyGuid);
        if (army != null && !battleContender.Armies.Contains(army))
        {
          battleContender.Armies.Add(army);
        }
        PresentationBattleUnit battleUnit = this.CreateBattleUnit(ref unitInfo, ref battleContender);
        PresentationUnit presentationUnit;
        if (!armyUnitUsed && army != null && army.PresentationUnit != null && army.PresentationUnit.IsLoaded && army.PresentationUnit.Pawns.Count > 0 && ((OdinDatatableElement)army.PresentationUnit.UnitDefinition).Name == unitInfo.UnitDefinitionName && !army.NeedsUpdateMesh)
        {
          this.DoSwapPresentationUnitOwner(battleUnit, army);
          armyUnitUsed = true;
          presentationUnit = battleUnit.PresentationUnit ?? army.PresentationUnit;
        }
        else
        {
          this.CreatePresentationUnit(battleUnit);
          presentationUnit = battleUnit.PresentationUnit;
        }
        if (presentationUnit != null)
        {
          PresentationVisualStatus visualStatus = hasSameRole ? PresentationVisualStatus.Deployment : PresentationVisualStatus.OpponentDeployment;
          if (battleUnit.BattleUnitInfo.BattleUnitState == BattleUnitState.Reinforcement)
          {
            visualStatus = PresentationVisualStatus.ReinforcementStandby;
          }
          presentationUnit.ForceVisualStatus(visualStatus);
          Direction direction = this.GetBattleDirection(battleUnit);
          presentationUnit.DoRotateToDirection(direction, FormationMoveBehaviour.Teleport, null);
        }
      }
    }

    /// <summary>
    /// Queues units for budgeted creation and marks at most one to reuse the army's unit. The
    /// action is kept so completion can read its unit and participant info.
    /// </summary>
    private void CreateBattleUnitsFromArmyAsync(PresentationArmy army, ref BattleReportAction battleReport, int contenderIndex)
    {
      int length = battleReport.BattleUnitInfo.Length;
      if (length == 0)
      {
        this.OnParticipantUnitCreationCompleted(ref battleReport);
        return;
      }
      ref PresentationBattleContender contender = ref this.Contenders.Data[contenderIndex];
      bool isFromLocalEmpire = this.DoesLocalEmpireHaveSameRole(contender.EmpireIndex);
      bool armyUnitUsed = false;
      for (int i = 0; i < length; i++)
      {
        bool useArmyUnit = false;
        if (!armyUnitUsed && army != null && army.PresentationUnit != null && ((OdinDatatableElement)army.PresentationUnit.UnitDefinition).Name == battleReport.BattleUnitInfo[i].UnitDefinitionName)
        {
          useArmyUnit = true;
          armyUnitUsed = true;
        }
        BattleUnitAsyncCreationInfo creationInfo = new BattleUnitAsyncCreationInfo(contenderIndex, i, army, isFromLocalEmpire, useArmyUnit);
        this.asyncUnitsToCreate.Add(ref creationInfo);
      }
      this.asyncUnitCreationBattleReportAction = battleReport;
      this.UpdateAsyncUnitsToCreate();
    }

    /// <summary>
    /// Creates queued units starting from the last, timing each with the high-resolution counter
    /// and stopping once the frame total reaches 3 ms. Completion runs when the queue empties.
    /// Example: a 15,000-count gap at a 10,000,000 Hz frequency adds 1.5 ms.
    /// </summary>
    private void UpdateAsyncUnitsToCreate()
    {
      if (PresentationBattleController.BattlePawnCreationTimeSpentThisFrame >= 3.0)
      {
        return;
      }
      if (this.asyncUnitsToCreate.Length == 0)
      {
        return;
      }
      for (int i = this.asyncUnitsToCreate.Length - 1; i >= 0; i--)
      {
        ref BattleUnitAsyncCreationInfo creationInfo = ref this.asyncUnitsToCreate.Data[i];
        ref BattleReportUnitInfo unitInfo = ref this.asyncUnitCreationBattleReportAction.BattleUnitInfo[creationInfo.BattleReportUnitInfoIndex];
        ref PresentationBattleContender contender = ref this.Contenders.Data[creationInfo.ContenderIndex];
        HighPerformanceCounter.QueryPerformanceCounter(out long startCounter);
        PresentationBattleUnit battleUnit = this.CreateBattleUnit(ref unitInfo, ref contender);
        this.OnBattleUnitFromArmyAsyncCreated(battleUnit, ref creationInfo);
        HighPerformanceCounter.QueryPerformanceCounter(out long endCounter);
        double elapsedMilliseconds = 1000.0 * (endCounter - startCounter) / HighPerformanceCounter.PerformanceFrequency;
        PresentationBattleController.BattlePawnCreationTimeSpentThisFrame += elapsedMilliseconds;
        this.asyncUnitsToCreate.RemoveAt(i);
        if (PresentationBattleController.BattlePawnCreationTimeSpentThisFrame >= 3.0)
        {
          break;
        }
      }
      if (this.asyncUnitsToCreate.Length == 0)
      {
        this.OnParticipantUnitCreationCompleted(ref this.asyncUnitCreationBattleReportAction);
        this.asyncUnitCreationBattleReportAction = BattleReportAction.Empty;
      }
    }

    /// <summary>
    /// Reuse is checked again here because the army's unit may have changed since it was queued;
    /// otherwise a new presentation unit is built. A unit whose pawns are already moving keeps its
    /// facing.
    /// </summary>
    private void OnBattleUnitFromArmyAsyncCreated(PresentationBattleUnit battleUnit, ref BattleUnitAsyncCreationInfo asyncCreationInfo)
    {
      PresentationArmy army = asyncCreationInfo.Army;
      bool isFromLocalEmpire = asyncCreationInfo.IsFromLocalEmpire;
      PresentationUnit presentationUnit;
      if (asyncCreationInfo.UseArmyUnit && army.PresentationUnit != null && army.PresentationUnit.IsLoaded && army.PresentationUnit.Pawns.Count > 0 && !army.NeedsUpdateMesh)
      {
        this.DoSwapPresentationUnitOwner(battleUnit, army);
        presentationUnit = battleUnit.PresentationUnit ?? army.PresentationUnit;
      }
      else
      {
        this.CreatePresentationUnit(battleUnit);
        presentationUnit = battleUnit.PresentationUnit;
      }
      if (presentationUnit == null)
      {
        return;
      }
      PresentationVisualStatus visualStatus = isFromLocalEmpire ? PresentationVisualStatus.Deployment : PresentationVisualStatus.OpponentDeployment;
      if (battleUnit.BattleUnitInfo.BattleUnitState == BattleUnitState.Reinforcement)
      {
        visualStatus = PresentationVisualStatus.ReinforcementStandby;
      }
      presentationUnit.ForceVisualStatus(visualStatus);
      if (!presentationUnit.IsAnyPawnMoving(false))
      {
        Direction direction = this.GetBattleDirection(battleUnit);
        presentationUnit.DoRotateToDirection(direction, FormationMoveBehaviour.Teleport, null);
      }
    }

    private void CreatePresentationUnit(PresentationBattleUnit battleUnit)
    {
      battleUnit.CreatePresentationUnit();
    }

    /// <summary>
    /// Instantiates the prefab, initializes it and registers it in both the contender's list and
    /// the battle's list.
    /// </summary>
    private PresentationBattleUnit CreateBattleUnit(ref BattleReportUnitInfo battleReportUnitInfo, ref PresentationBattleContender presentationBattleContender)
    {
      PresentationBattleUnit battleUnit = UnityEngine.Object.Instantiate(PresentationEntityFactoryControllerSettings.Instance.PresentationBattleUnitPrefab);
      battleUnit.Initialize(this, ref battleReportUnitInfo, ref presentationBattleContender);
      presentationBattleContender.Units.Add(battleUnit);
      this.AllUnits.Add(battleUnit);
      return battleUnit;
    }

    /// <summary>
    /// Does nothing for an unknown GUID. Otherwise the unit is removed from both lists before being
    /// released.
    /// </summary>
    private void RemoveBattleUnit(ref BattleReportUnitInfo battleReportUnitInfo, ref PresentationBattleContender presentationBattleContender)
    {
      if (!this.TryGetBattleUnit(battleReportUnitInfo.BattleUnitGuid, out PresentationBattleUnit battleUnit))
      {
        return;
      }
      presentationBattleContender.Units.Remove(battleUnit);
      this.AllUnits.Remove(battleUnit);
      battleUnit.Release();
    }

    /// <summary>
    /// Instantiates the prefab, initializes it and registers it in both the contender's list and
    /// the battle's list.
    /// </summary>
    private PresentationParticipant CreateParticipant(ref ParticipantInfo participantInfo, ref PresentationBattleContender presentationBattleContender)
    {
      PresentationParticipant participant = UnityEngine.Object.Instantiate(PresentationEntityFactoryControllerSettings.Instance.PresentationParticipantPrefab);
      participant.Initialize(this, ref participantInfo, ref presentationBattleContender);
      presentationBattleContender.Participants.Add(participant);
      this.AllParticipants.Add(participant);
      return participant;
    }

    /// <summary>
    /// Finds the district by its position and applies the info; a missing district is logged.
    /// </summary>
    private void OnDistrictInfoChanged(ref BattleReportDistrictInfo districtInfo)
    {
      PresentationDistrict district = Presentation.PresentationEntityFactoryController.GetDistrictAtPosition(districtInfo.WorldPosition);
      this.OnDistrictInfoChanged(ref districtInfo, district);
    }

    private void OnDistrictInfoChanged(ref BattleReportDistrictInfo districtInfo, PresentationDistrict district)
    {
      if (district == null)
      {
        Diagnostics.LogError($"Attack District: Cannot find district at {districtInfo.WorldPosition}");
        return;
      }
      district.UpdateFromBattleReportDistrictInfo(ref districtInfo);
    }

    /// <summary>
    /// Runs when a return-to-army move ends. It acknowledges the queued order, removes the unit
    /// from AllUnits, hands its presentation unit back to the army when the army has none, and
    /// releases the battle unit.
    /// </summary>
    private void BattleUnit_OnReturnToArmyFinished(PresentationUnit presentationUnit)
    {
      PresentationBattleUnit battleUnit = presentationUnit.PresentationEntityHolder as PresentationBattleUnit;
      if (battleUnit == null)
      {
        Diagnostics.LogError("Invalid parameter");
        return;
      }
      int battleOrderIndex = battleUnit.PeekBattleOrderIndex();
      if (battleOrderIndex > 0)
      {
        battleUnit.DequeueBattleOrderIndex();
        this.OnBattleOrderEnded(battleOrderIndex);
      }
      this.AllUnits.Remove(battleUnit);
      PresentationArmy army = Presentation.PresentationEntityFactoryController.GetArmy(battleUnit.BattleUnitInfo.ArmyGuid);
      if (army != null)
      {
        if (!army.GameObject.activeInHierarchy)
        {
          army.GameObject.SetActive(true);
        }
        if (army.PresentationUnit == null)
        {
          army.SwapPresentationUnitOwner(battleUnit.PresentationUnit);
          army.SetHiddenByFlag(false, PresentationHideFlags.Battle);
        }
      }
      battleUnit.Release();
    }

    /// <summary>
    /// A finished reload request moves the battle to Finished, so the next Synchronize destroys it.
    /// The tracked request is forgotten only if it is still the current one.
    /// </summary>
    private void OnBattleReloadRequestCompleted(PresentationBattle battle, RequestBattleReload request)
    {
      if (request.IsFinished)
      {
        battle.CurrentBattleState = PresentationBattleStatus.Finished;
        this.currentBattleStateTimer.Stop();
      }
      if (request == this.requestReload)
      {
        this.requestReload = null;
      }
    }

    /// <summary>
    /// AdditionalData 1 means the contender wants auto-resolve; any other value means it does not.
    /// </summary>
    private void OnSetAutoResolveFor(ref BattleReportAction battleReportAction)
    {
      int contenderIndex = this.GetContenderIndex(battleReportAction.EmpireIndex);
      this.Contenders.Data[contenderIndex].WantsAutoResolve = battleReportAction.AdditionalData == 1;
    }

    /// <summary>
    /// Forced AI for the local empire switches the choreography to the automated speed of 3.
    /// </summary>
    private void OnStartForcedAIControl(ref BattleReportAction battleReportAction)
    {
      int contenderIndex = this.GetContenderIndex(battleReportAction.EmpireIndex);
      ref PresentationBattleContender contender = ref this.Contenders.Data[contenderIndex];
      contender.ForceAIControl = true;
      if (Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex == contender.EmpireIndex)
      {
        this.useAutomatedChoreographyTimescale = true;
      }
    }

    private void OnStopForcedAIControl(ref BattleReportAction battleReportAction)
    {
      int contenderIndex = this.GetContenderIndex(battleReportAction.EmpireIndex);
      ref PresentationBattleContender contender = ref this.Contenders.Data[contenderIndex];
      contender.ForceAIControl = false;
      if (Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex == contender.EmpireIndex)
      {
        this.useAutomatedChoreographyTimescale = false;
      }
    }

    /// <summary>
    /// Posts the local empire's unit action acknowledgement; the action's fields are not read.
    /// </summary>
    private void OnUnitActionAcknowledge(ref BattleReportAction battleReportAction)
    {
      this.orderBattleUnitActionAcknowledge.EmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
      SandboxManager.PostOrder(this.orderBattleUnitActionAcknowledge);
    }

    /// <summary>
    /// Adds the amount in AdditionalData to the matching spoils field. The local value is then
    /// written back to the contender.
    /// </summary>
    private void OnSpoilsOfWarAdded(ref BattleReportAction battleReportAction)
    {
      int contenderIndex = this.GetContenderIndex(battleReportAction.EmpireIndex);
      if (contenderIndex < 0)
      {
        Diagnostics.LogError($"Can't get PresentationBattleContender for {battleReportAction.AdditionalData} added  {battleReportAction.Type} for empire {battleReportAction.EmpireIndex}.");
        return;
      }
      ref PresentationBattleContender contender = ref this.Contenders.Data[contenderIndex];
      BattleSpoils battleSpoils = contender.BattleSpoils;
      switch (battleReportAction.Type)
      {
        case BattleReportActionTypes.SpoilsOfWarMoney:
          battleSpoils.Money += battleReportAction.AdditionalData;
          break;
        case BattleReportActionTypes.SpoilsOfWarFame:
          battleSpoils.Fame += battleReportAction.AdditionalData;
          break;
        case BattleReportActionTypes.SpoilsOfWarScience:
          battleSpoils.Science += battleReportAction.AdditionalData;
          break;
        case BattleReportActionTypes.SpoilsOfWarFood:
          battleSpoils.Food += battleReportAction.AdditionalData;
          break;
        default:
          return;
      }
      contender.BattleSpoils = battleSpoils;
    }

    /// <summary>
    /// Elimination sets the listed units' health as a strike hit does.
    /// </summary>
    private void OnEmpireEliminated(ref BattleReportAction battleReportAction)
    {
      this.OnSetUnitHealth(ref battleReportAction, true);
    }

    /// <summary>
    /// Stops the lost-point feedback whenever the local empire changes.
    /// </summary>
    private void OnLocalEmpireChanged(int localEmpireIndex)
    {
      Presentation.PresentationTileFeedbackController.StopFeedback(ref this.flagLostFxIndex, 0f);
    }

    /// <summary>
    /// Debug collection, without duplicates, of pawns in running choreography actions of this
    /// battle and pawns of units with blocking actions.
    /// </summary>
    private List<PresentationPawn> GetStuckPawnsDebug()
    {
      List<PresentationPawn> stuckPawns = new List<PresentationPawn>();
      foreach (KeyValuePair<SimulationEntityGUID, PresentationChoreographyActionContainer> pair in Presentation.PresentationChoreographyController.PresentationChoreographyActions)
      {
        PresentationChoreographyActionContainer container = pair.Value;
        if (container.BattleGUID != this.BattleGuid)
        {
          continue;
        }
        PresentationChoreographyActionContainer attackerContainer = Presentation.PresentationChoreographyController.GetPresentationChoreographyActionContainer(container.AttackerGUID);
        if (attackerContainer == null)
        {
          continue;
        }
        List<UnitAction> choreographyActions = attackerContainer.ChoreographyActions;
        for (int i = 0; i < choreographyActions.Count; i++)
        {
          UnitAction unitAction = choreographyActions[i];
          if (unitAction.ActionStatus != ActionStatus.Running)
          {
            continue;
          }
          if (unitAction.AttackerBattleUnit != null && unitAction.AttackerBattleUnit.PresentationUnit != null)
          {
            for (int j = unitAction.AttackerBattleUnit.PresentationUnit.Pawns.Count - 1; j >= 0; j--)
            {
              PresentationPawn pawn = unitAction.AttackerBattleUnit.PresentationUnit.Pawns[j];
              if (pawn != null && !stuckPawns.Contains(pawn))
              {
                stuckPawns.Add(pawn);
              }
            }
          }
          if (unitAction.DefenderBattleUnit != null && unitAction.DefenderBattleUnit.PresentationUnit != null)
          {
            for (int k = unitAction.DefenderBattleUnit.PresentationUnit.Pawns.Count - 1; k >= 0; k--)
            {
              PresentationPawn defenderPawn = unitAction.DefenderBattleUnit.PresentationUnit.Pawns[k];
              if (defenderPawn != null && !stuckPawns.Contains(defenderPawn))
              {
                stuckPawns.Add(defenderPawn);
              }
            }
          }
        }
      }
      for (int l = this.AllUnits.Count - 1; l >= 0; l--)
      {
        PresentationBattleUnit battleUnit = this.AllUnits[l];
        if (battleUnit == null || battleUnit.PresentationUnit == null || !battleUnit.IsExecutingBlockingAction(null))
        {
          continue;
        }
        for (int m = battleUnit.PresentationUnit.Pawns.Count - 1; m >= 0; m--)
        {
          PresentationPawn unitPawn = battleUnit.PresentationUnit.Pawns[m];
          if (unitPawn != null && !stuckPawns.Contains(unitPawn))
          {
            stuckPawns.Add(unitPawn);
          }
        }
      }
      return stuckPawns;
    }

    /// <summary>
    /// During ResultAcknowledge, only moving units are stopped. In other states a reload runs once
    /// and is not started again until its request completes.
    /// </summary>
    public void Reload()
    {
      if (this.CurrentBattleState == PresentationBattleStatus.ResultAcknowledge)
      {
        for (int unitIndex = this.AllUnits.Count - 1; unitIndex >= 0; unitIndex--)
        {
          PresentationBattleUnit presentationBattleUnit = this.AllUnits[unitIndex];
          if (presentationBattleUnit.IsMoving())
          {
            presentationBattleUnit.PresentationUnit.StopMovement();
          }
        }
      }
      else if (this.requestReload == null)
      {
        BattleReportCursor battleReportCursor = Presentation.PresentationCursorController.CurrentCursor as BattleReportCursor;
        if (battleReportCursor != null)
        {
          battleReportCursor.Deactivate();
        }
        this.OnReload();
        this.ClearForReload();
        this.requestReload = new RequestBattleReload(this.BattleGuid);
        SandboxManager.PostAndTrackRequest(this.requestReload).UponCompletion(delegate
        {
          this.OnBattleReloadRequestCompleted(this, this.requestReload);
        });
      }
    }

    /// <summary>
    /// True for the same empire or for equal roles. An empire without a contender has role None, so
    /// two such empires also count as sharing a role.
    /// </summary>
    public bool DoesLocalEmpireHaveSameRole(int otherEmpireIndex)
    {
      int empireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
      if (empireIndex == otherEmpireIndex || GetRoleFor(empireIndex) == GetRoleFor(otherEmpireIndex))
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// True only during Deployment, and only for a contender that has not ended deployment; unknown
    /// empires get false.
    /// </summary>
    public bool CanEndDeployment(int empireIndex)
    {
      if (this.CurrentBattleState != PresentationBattleStatus.Deployment)
      {
        return false;
      }
      int length = this.Contenders.Length;
      for (int contenderIndex = 0; contenderIndex < length; contenderIndex++)
      {
        ref PresentationBattleContender contender = ref this.Contenders.Data[contenderIndex];
        if (contender.EmpireIndex == empireIndex)
        {
          return !contender.DeploymentEnded;
        }
      }
      return false;
    }

    /// <summary>
    /// True only during WaitingConfirmation, and only for a contender that has not confirmed;
    /// unknown empires get false.
    /// </summary>
    public bool CanConfirm(int empireIndex)
    {
      if (this.CurrentBattleState != PresentationBattleStatus.WaitingConfirmation)
      {
        return false;
      }
      int length = this.Contenders.Length;
      for (int contenderIndex = 0; contenderIndex < length; contenderIndex++)
      {
        ref PresentationBattleContender contender = ref this.Contenders.Data[contenderIndex];
        if (contender.EmpireIndex == empireIndex)
        {
          return !contender.HasConfirmed;
        }
      }
      return false;
    }

    public bool HasContenderConfirmed(int empireIndex)
    {
      int length = this.Contenders.Length;
      for (int contenderIndex = 0; contenderIndex < length; contenderIndex++)
      {
        ref PresentationBattleContender contender = ref this.Contenders.Data[contenderIndex];
        if (contender.EmpireIndex == empireIndex)
        {
          return contender.HasConfirmed;
        }
      }
      return false;
    }

    /// <summary>
    /// Visible to contenders, or to anyone who can see at least one arena tile, while the state
    /// allows display.
    /// </summary>
    public bool ShouldBeVisible()
    {
      int empireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
      if (!this.IsBattleStateValidForDisplay)
      {
        return false;
      }
      if (this.GetContenderIndex(empireIndex) >= 0)
      {
        return true;
      }
      List<WorldPosition> positions = this.Arena.Area.Positions;
      int count = positions.Count;
      for (int i = 0; i < count; i++)
      {
        int tileIndex = positions[i].ToTileIndex();
        if (Presentation.PresentationVisibilityController.IsTileVisible(tileIndex))
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Returns -1 when the empire has no contender.
    /// </summary>
    public int GetContenderIndex(int empireIndex)
    {
      int length = this.Contenders.Length;
      for (int i = 0; i < length; i++)
      {
        if (this.Contenders.Data[i].EmpireIndex == empireIndex)
        {
          return i;
        }
      }
      return -1;
    }

    /// <summary>
    /// Returns by ref so callers can change the group in place. Any role other than the attacker's
    /// gives the defender.
    /// </summary>
    public ref BattleReportGroupInfo GetGroupInfo(BattleGroupRoleType role)
    {
      if (this.Attacker.Role == role)
      {
        return ref this.Attacker;
      }
      return ref this.Defender;
    }

    public BattleGroupRoleType GetRoleFor(int empireIndex)
    {
      int length = this.Contenders.Length;
      for (int i = 0; i < length; i++)
      {
        ref PresentationBattleContender contender = ref this.Contenders.Data[i];
        if (contender.EmpireIndex == empireIndex)
        {
          return contender.Role;
        }
      }
      return BattleGroupRoleType.None;
    }

    /// <summary>
    /// Returns None when this battle is not a siege.
    /// </summary>
    public SiegeStates GetSiegeState()
    {
      if (this.SiegeInfoIndex < 0)
      {
        return SiegeStates.None;
      }
      return Snapshots.GameSnapshot.PresentationData.SiegeInfo[this.SiegeInfoIndex].SiegeState;
    }

    /// <summary>
    /// Attackers face the main direction; everyone else faces its opposite.
    /// </summary>
    public Direction GetBattleDirection(PresentationBattleUnit battleUnit)
    {
      if (battleUnit.BattleGroupRole == this.Attacker.Role)
      {
        return this.BattleMainDirection;
      }
      return this.BattleMainDirection.GetOppositeDirection();
    }

    /// <summary>
    /// Up to DeploymentAcknowledge, strength comes from participants; after it, from deployed
    /// units. Contenders with role None are ignored.
    /// </summary>
    public void GetCombatStrength(out FixedPoint defenderCombatStrength, out FixedPoint attackerCombatStrength)
    {
      defenderCombatStrength = (attackerCombatStrength = 0);
      int contenderCount = this.Contenders?.Length ?? 0;
      for (int i = 0; i < contenderCount; i++)
      {
        ref PresentationBattleContender contender = ref this.Contenders.Data[i];
        if (contender.Role == BattleGroupRoleType.None)
        {
          continue;
        }
        if (contender.Role == BattleGroupRoleType.Attacker)
        {
          attackerCombatStrength += ((this.CurrentBattleState <= PresentationBattleStatus.DeploymentAcknowledge) ? contender.GetCombatStrengthFromParticipants() : contender.GetCombatStrengthFromUnits());
        }
        else
        {
          defenderCombatStrength += ((this.CurrentBattleState <= PresentationBattleStatus.DeploymentAcknowledge) ? contender.GetCombatStrengthFromParticipants() : contender.GetCombatStrengthFromUnits());
        }
      }
    }

    /// <summary>
    /// In a siege the defender is the district at the defender tile; otherwise it is the defending
    /// army.
    /// </summary>
    public SimulationEntityGUID GetDefenderGuid()
    {
      if (this.SiegeInfoIndex >= 0)
      {
        GameSnapshot.Data presentationData = Snapshots.GameSnapshot.PresentationData;
        int tileIndex = this.DefenderPosition.ToTileIndex();
        int districtIndexAt = presentationData.GetDistrictIndexAt(tileIndex);
        return presentationData.DistrictInfo.Data[districtIndexAt].SimulationEntityGUID;
      }
      return this.Defender.ArmyGuid;
    }

    private readonly ListOfStruct<WaitUnstackData> waitUnstackDatas = new ListOfStruct<WaitUnstackData>();

    private readonly ListOfStruct<SwapUnitOwnerData> swapUnitOwnerDatas = new ListOfStruct<SwapUnitOwnerData>();

    /// <summary>
    /// Unit infos for the current move's steps, reused by OnUnitMove.
    /// </summary>
    private ListOfStruct<BattleReportUnitInfo> workingUnitInfos = new ListOfStruct<BattleReportUnitInfo>();

    /// <summary>
    /// Stall limit in seconds, the same value as the literal used in DeltaTimeExceeded.
    /// </summary>
    public const float MaximumDeltaTime = 20f;

    /// <summary>
    /// The same value GetChoreographyTimescale returns under forced AI.
    /// </summary>
    public const float AutomatedChoreographyTimescale = 3f;

    /// <summary>
    /// Group data from the report header. UpdateBattleGroupMainArmy actions can replace the main
    /// army GUIDs.
    /// </summary>
    public BattleReportGroupInfo Attacker;

    public BattleReportGroupInfo Defender;

    public PresentationBattleArea Arena;

    /// <summary>
    /// Whether the arena tiles currently carry this battle's mark.
    /// </summary>
    public bool IsDisplayed;

    public bool IsPreviewDisplayed;

    /// <summary>
    /// Set to Zero by Destroy.
    /// </summary>
    public SimulationEntityGUID BattleGuid;

    public WorldPosition DefenderPosition;

    public WorldPosition AttackerPosition;

    public Direction BattleMainDirection;

    public PresentationLevelBuildComponent[] PresentationCapturePoints;

    public System.Random Random;

    /// <summary>
    /// Seconds since the last progress; see DeltaTimeExceeded.
    /// </summary>
    public float DeltaTime;

    public BattleReportVision[] BattleVision;

    private TerrainDebuggingService terrainDebuggingService;

    public readonly List<PresentationBattleUnit> AllUnits = new List<PresentationBattleUnit>();

    public readonly List<PresentationParticipant> AllParticipants = new List<PresentationParticipant>();

    public readonly ListOfStruct<PresentationBattleContender> Contenders = new ListOfStruct<PresentationBattleContender>();

    /// <summary>
    /// Index into the game snapshot's siege infos, or -1 when the battle is not a siege.
    /// </summary>
    public int SiegeInfoIndex = -1;

    public int DefenderTerritoryIndex = -1;

    public int MaximumRoundCount = -1;

    public int MaximumTurn = -1;

    public int CurrentRound = -1;

    public int CurrentTurn = -1;

    public int CurrentPlayingEmpireIndex = -1;

    public PresentationBattleStatus CurrentBattleState = PresentationBattleStatus.Invalid;

    public PresentationEntityCollection<PresentationDistrict> PresentationDistrictsInBattle = new PresentationEntityCollection<PresentationDistrict>();

    /// <summary>
    /// Highest action index run in contiguous order, or -1 before any has run.
    /// </summary>
    public int CurrentActionIndex = -1;

    private bool wasLoadedInProgress;

    /// <summary>
    /// Indices that ran ahead of CurrentActionIndex. Cleared once it has passed them all.
    /// </summary>
    private readonly HashSet<int> alreadyExecutedActionIndexes = new HashSet<int>();

    private int highestAlreadyExecutedActionIndex = -1;

    private bool useAutomatedChoreographyTimescale;

    private BattleReportActionTypes initialActionType = BattleReportActionTypes.Undefined;

    /// <summary>
    /// Path buffer reused by every action and cleared before each one.
    /// </summary>
    private AStarResults workingAstarResult = default(AStarResults);

    private OrderBattleUnstackAcknowledge orderBattleUnstackAcknowledge;

    private OrderBattleDeploymentAcknowledge orderBattleDeploymentAcknowledge;

    private OrderBattleRoundAcknowledge orderBattleRoundAcknowledge;

    private OrderBattleResultAcknowledge orderBattleResultAcknowledge;

    private OrderBattleUnitActionAcknowledge orderBattleUnitActionAcknowledge;

    private RequestBattleReload requestReload;

    private BattleReport battleReport;

    /// <summary>
    /// Number of live slots at the front of the three parallel feedback arrays.
    /// </summary>
    private int tileFeedbackCount;

    private int[] tileIndexPerTileFeedback = new int[5];

    private bool[] stillValidPerTileFeedback = new bool[5];

    private BattleReinforceTileFeedback[] tileFeedbacks = new BattleReinforceTileFeedback[5];

    private StaticString feedbackGroupName = new StaticString("Battle_ReinforceFeedback");

    /// <summary>
    /// The action whose units are being created. Reset to Empty when creation completes.
    /// </summary>
    private BattleReportAction asyncUnitCreationBattleReportAction;

    private ListOfStruct<PawnDefinitionsToLoad> asyncPawnDefinitionsToLoad = new ListOfStruct<PawnDefinitionsToLoad>();

    private ListOfStruct<BattleUnitAsyncCreationInfo> asyncUnitsToCreate = new ListOfStruct<BattleUnitAsyncCreationInfo>();

    private static Dictionary<int, BattleGroupRoleType> sharedGroupByEmpire = new Dictionary<int, BattleGroupRoleType>();

    private PresentationArmy initiatorArmy;

    private bool doCleanCurrentFight;

    /// <summary>
    /// Lost-point feedback id, or -1 when none is playing.
    /// </summary>
    private int flagLostFxIndex = -1;

    /// <summary>
    /// Seconds until the forced delay ends; OnUpdate counts it down.
    /// </summary>
    public float DelayActionForcedTimer;

    /// <summary>
    /// Set when an empire round ends or is acknowledged. While set, IsActionInProgress waits for
    /// blocking unit actions.
    /// </summary>
    public bool IsWaitingForEndOfRound;

    /// <summary>
    /// Started on most state entries and stopped in round states; the OnUpdate watchdog reads the
    /// elapsed time.
    /// </summary>
    private Stopwatch currentBattleStateTimer = default(Stopwatch);

    private StringBuilder debugStringBuilder = new StringBuilder();

    private bool debugWaitingAction;
  }
}

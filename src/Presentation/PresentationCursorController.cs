/*
 * Routes mouse input to one active cursor object at a time and tracks what lies under the mouse.
 * The many ChangeTo methods switch modes by deactivating the current cursor and fetching a cached
 * instance per concrete type. They set mode data and activate the instance with an entity GUID,
 * then raise CursorChange and reset per-button drag state. MessageHandler receives interaction
 * messages and routes button presses, releases and a per-update message. The per-update message
 * picks the hovered hex, gathers and priority-sorts the entities there, and drives drag detection
 * and the cursor's own Update. The selection helpers scan the hovered list in a fixed order:
 * battle unit, participant, battle, army or squadron, then settlement.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.Graphics;
using Cyrotor.Framework.Input;
using Cyrotor.Framework.Interactions;
using Cyrotor.Graphics;
using Cyrotor.Hexagon;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.EffectMapper;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.UI.Helpers;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
  using static Cyrotor.Mercury.UI.Utils;

  /// <summary>
  /// Lifecycle comes from PresentationController: DoStart must finish before MessageHandler accepts
  /// input, and DoShutdown undoes the registration and subscription made there.
  /// </summary>
  public class PresentationCursorController : PresentationController
  {
    /// <summary>
    /// Scratch buffer shared by the bombard, air strike and missile strike switches. It starts at
    /// 10 entries and grows to twice the requested count when a request exceeds it, so 12 units
    /// make it 24 long. Entries past the count passed along may still hold GUIDs from an earlier
    /// call, so the count, not the array length, tells the cursor how many are meaningful.
    /// </summary>
    private Cyrotor.Mercury.Simulation.SimulationEntityGUID[] workingSelectedUnitGUIDs = new Cyrotor.Mercury.Simulation.SimulationEntityGUID[10];
    /// <summary>
    /// Distinct picked entities from the last filter pass, including those that were not kept. Only
    /// the inspector view reads it.
    /// </summary>
    private List<PresentationEntity> notFilteredPresentationEntity = new List<PresentationEntity>();
    /// <summary>
    /// Buffer that UpdateCursor fills each pass; it trades places with HoveredPresentationEntites
    /// when the contents differ, so the two lists swap roles over time.
    /// </summary>
    private List<PresentationEntity> nextHoveredPresentationEntities = new List<PresentationEntity>();
    /// <summary>
    /// Reused sort buffer pairing each kept entity with its cursor priority, so filtering allocates
    /// nothing per update.
    /// </summary>
    private ListOfStruct<PresentationCursorController.PresentationEntityWithPriority> presentationEntityWithPriorities = new ListOfStruct<PresentationCursorController.PresentationEntityWithPriority>();
    /// <summary>
    /// Inspector toggle state for the hovered-entity detail section.
    /// </summary>
    private bool showHovered;
    /// <summary>
    /// Screen distance the mouse must move from its press position before a press counts as a drag;
    /// UpdateDragIFN compares against the same value 30.
    /// </summary>
    private const float DragDelta = 30f;
    [SerializeField]
    private bool disableUnityRaycast;
    /// <summary>
    /// Null until DoStart switches to the default cursor and again after shutdown, which is why
    /// MessageHandler checks it before every forward.
    /// </summary>
    public Cyrotor.Mercury.Presentation.Cursor CurrentCursor;
    /// <summary>
    /// Whether the last terrain pick hit a hex; CurrentHighlightedPosition keeps its older value
    /// when this is false.
    /// </summary>
    private bool currentHighlightedPositionValidity;
    /// <summary>
    /// Fixed buffer for RaycastNonAlloc, so a traverse-all ray reports at most five colliders and
    /// any further hits are dropped.
    /// </summary>
    private RaycastHit[] raycastResult = new RaycastHit[5];
    /// <summary>
    /// Hex last picked under the mouse, kept unchanged when picking misses, and reset to
    /// WorldPosition(0) on shutdown.
    /// </summary>
    public WorldPosition CurrentHighlightedPosition;
    [NonSerialized]
    public List<PresentationEntity> HoveredPresentationEntites = new List<PresentationEntity>();
    /// <summary>
    /// One cursor instance per concrete type, created on first request and reused afterwards;
    /// DoShutdown does not clear it, so instances persist across a restart of the controller.
    /// </summary>
    private Dictionary<Type, Cyrotor.Mercury.Presentation.Cursor> cursorByType = new Dictionary<Type, Cyrotor.Mercury.Presentation.Cursor>();
    /// <summary>
    /// Converts a screen position into hex offset coordinates for UpdateCursor; obtained by polling
    /// in DoStart.
    /// </summary>
    private ITerrainPickingService terrainPickingService;
    /// <summary>
    /// Its camera builds the picking ray in FillWithRaycastedCursorTargets.
    /// </summary>
    private CameraGraphicService cameraGraphicService;
    private IEffectMapperService effectMapperService;
    private IInteractionService interactionService;
    private IInputService inputService;
    /// <summary>
    /// Subscription handle from DoStart, used to unsubscribe in DoShutdown and reset to default
    /// afterwards.
    /// </summary>
    private InteractionID interactionID;
    /// <summary>
    /// Taken from the update message flag. While true the hovered list is not recomputed and the
    /// under-cursor queries return nothing.
    /// </summary>
    private bool mouseCovered;
    /// <summary>
    /// Press and drag state per mouse button, indexed by the integer value of MouseButton. DoStart
    /// builds it in the order Left, Middle, Right, so indexing relies on those values being 0, 1
    /// and 2. It is null outside the started state, and ResetCursorInfoPerMouseButton reads its
    /// length.
    /// </summary>
    private Cyrotor.Mercury.Presentation.PresentationCursorController.CursorInfo[] cursorInfoPerMouseButton;
    private PresentationEntityFeedbackManager presentationUnitFeedbackHolderManager;

        /// <summary>
        /// Raised by UpdateCursor with the new position first and the previous one second, after
        /// the current cursor has been told.
        /// </summary>
        public event Action<WorldPosition, WorldPosition> PositionChanged;

        /// <summary>
        /// Raised only when the ordered contents of the hovered list change, with the list that is
        /// now current.
        /// </summary>
        public event Action<List<PresentationEntity>> HoveredPresentationEntitiesChange;

        /// <summary>
        /// Raised after a switch to a different cursor and by the in-place battle report paths;
        /// most in-place changes of the selected entity do not raise it.
        /// </summary>
        public event Action<Cursor> CursorChange;

    /// <summary>
    /// A current cursor that is an ArmyCursor, subclasses included, only has its entity swapped.
    /// That path skips Deactivate and Activate, raises no CursorChange and leaves the drag state as
    /// it is.
    /// </summary>
    public void ChangeToArmyCursor(Cyrotor.Mercury.Simulation.SimulationEntityGUID armyGUID)
    {
      if (this.CurrentCursor is ArmyCursor currentCursor)
        currentCursor.ChangeEntity(armyGUID);
      else
        this.ChangeCursor(typeof (ArmyCursor), armyGUID);
    }

    /// <summary>
    /// ChangeCursor activates with the army first, and the unit selection is filled in afterwards.
    /// RefreshPathfindingFeedback runs last so the feedback reflects units set after activation;
    /// without it the feedback would follow the state at Activate time.
    /// </summary>
    public void ChangeToArmyMoveCursor(
      Cyrotor.Mercury.Simulation.SimulationEntityGUID armyGUID,
      Cyrotor.Mercury.Simulation.SimulationEntityGUID[] selectedUnitsGUID,
      int selectedUnitCount)
    {
      this.ChangeCursor(typeof (ArmyMoveCursor), armyGUID);
      ArmyMoveCursor currentCursor = this.CurrentCursor as ArmyMoveCursor;
      currentCursor.SelectedUnitCount = selectedUnitCount;
      // The cursor's array is grown to selectedUnitCount once the count reaches its length, before
      // the copy into it.
      if (selectedUnitCount >= currentCursor.SelectedUnits.Length)
        Array.Resize<Cyrotor.Mercury.Simulation.SimulationEntityGUID>(ref currentCursor.SelectedUnits, selectedUnitCount);
      selectedUnitsGUID.CopyTo<Cyrotor.Mercury.Simulation.SimulationEntityGUID>(ref currentCursor.SelectedUnits, 0);
      currentCursor.RefreshPathfindingFeedback();
    }

    /// <summary>
    /// Always a full switch, so a cursor already in attack mode is deactivated and reactivated on
    /// the same cached instance.
    /// </summary>
    public void ChangeToArmyAttackCursor(Cyrotor.Mercury.Simulation.SimulationEntityGUID armyGUID) => this.ChangeCursor(typeof (ArmyAttackCursor), armyGUID);

    public void ChangeToArmyRansackCursor(Cyrotor.Mercury.Simulation.SimulationEntityGUID armyGUID)
    {
      // The damage type is a static on the base class and is shared by every damage cursor. It is
      // set before ChangeCursor so it is already in place when Activate runs.
      BaseArmyDamageCursor.DamageActionType = DamageActionType.Ransack;
      this.ChangeCursor(typeof (ArmyRansackCursor), armyGUID);
    }

    /// <summary>
    /// Copies the unit GUIDs into the shared scratch buffer, sets the shared damage type from the
    /// argument, then activates the cursor and hands it the buffer with the count. With a null
    /// unitGUIDs no copy happens, but unitCount is still passed on.
    /// </summary>
    public void ChangeToArmyBombardCursor(
      Cyrotor.Mercury.Simulation.SimulationEntityGUID armyGUID,
      Cyrotor.Mercury.Simulation.SimulationEntityGUID[] unitGUIDs,
      int unitCount,
      DamageActionType ransackType)
    {
      // Growth example: with a 10-entry buffer, a call with 11 units resizes it to 22 before the
      // copy.
      if (unitCount > this.workingSelectedUnitGUIDs.Length)
        Array.Resize<Cyrotor.Mercury.Simulation.SimulationEntityGUID>(ref this.workingSelectedUnitGUIDs, unitCount * 2);
      if (unitGUIDs != null)
        Array.Copy((Array) unitGUIDs, 0, (Array) this.workingSelectedUnitGUIDs, 0, unitCount);
      BaseArmyDamageCursor.DamageActionType = ransackType;
      this.ChangeCursor(typeof (ArmyBombardCursor), armyGUID);
      (this.CurrentCursor as ArmyBombardCursor).SelectUnits(this.workingSelectedUnitGUIDs, unitCount);
    }

    /// <summary>
    /// Same sequence as the bombard switch, with the damage type fixed to air strike and the
    /// selection passed with the AutoSelect flag.
    /// </summary>
    public void ChangeToSquadronAirStrikeCursor(
      Cyrotor.Mercury.Simulation.SimulationEntityGUID squadronGUID,
      Cyrotor.Mercury.Simulation.SimulationEntityGUID[] unitGUIDs,
      int unitCount)
    {
      if (unitCount > this.workingSelectedUnitGUIDs.Length)
        Array.Resize<Cyrotor.Mercury.Simulation.SimulationEntityGUID>(ref this.workingSelectedUnitGUIDs, unitCount * 2);
      if (unitGUIDs != null)
        Array.Copy((Array) unitGUIDs, 0, (Array) this.workingSelectedUnitGUIDs, 0, unitCount);
      BaseSquadronDamageCursor.DamageActionType = DamageActionType.AirStrike;
      this.ChangeCursor(typeof (SquadronAirStrikeCursor), squadronGUID);
      (this.CurrentCursor as SquadronAirStrikeCursor).SelectUnits(this.workingSelectedUnitGUIDs, unitCount, SquadronCursorSnapshot.ActivationFlags.AutoSelect);
    }

    /// <summary>
    /// The damage type is fixed to nuclear strike before activation. A non-zero unit GUID selects
    /// that unit on the cursor; a zero GUID starts the squadron snapshot with no units and a count
    /// of 0 instead.
    /// </summary>
    public void ChangeToSquadronNuclearStrikeCursor(
      Cyrotor.Mercury.Simulation.SimulationEntityGUID squadronGUID,
      Cyrotor.Mercury.Simulation.SimulationEntityGUID unitGUID)
    {
      BaseSquadronDamageCursor.DamageActionType = DamageActionType.NuclearStrike;
      this.ChangeCursor(typeof (SquadronNuclearStrikeCursor), squadronGUID);
      SquadronNuclearStrikeCursor currentCursor = this.CurrentCursor as SquadronNuclearStrikeCursor;
      if (unitGUID != Cyrotor.Mercury.Simulation.SimulationEntityGUID.Zero)
        currentCursor.SelectUnit(unitGUID, SquadronCursorSnapshot.ActivationFlags.AutoSelect);
      else
        Snapshots.SquadronCursorSnapshot.Start(squadronGUID, (Cyrotor.Mercury.Simulation.SimulationEntityGUID[]) null, 0, SquadronCursorSnapshot.ActivationFlags.AutoSelect);
    }

    /// <summary>
    /// Same sequence as the air strike switch, with the damage type set to missile strike.
    /// </summary>
    public void ChangeToSquadronMissileStrikeCursor(
      Cyrotor.Mercury.Simulation.SimulationEntityGUID squadronGUID,
      Cyrotor.Mercury.Simulation.SimulationEntityGUID[] unitGUIDs,
      int unitCount)
    {
      if (unitCount > this.workingSelectedUnitGUIDs.Length)
        Array.Resize<Cyrotor.Mercury.Simulation.SimulationEntityGUID>(ref this.workingSelectedUnitGUIDs, unitCount * 2);
      if (unitGUIDs != null)
        Array.Copy((Array) unitGUIDs, 0, (Array) this.workingSelectedUnitGUIDs, 0, unitCount);
      BaseSquadronDamageCursor.DamageActionType = DamageActionType.MissileStrike;
      this.ChangeCursor(typeof (SquadronMissileStrikeCursor), squadronGUID);
      (this.CurrentCursor as SquadronMissileStrikeCursor).SelectUnits(this.workingSelectedUnitGUIDs, unitCount, SquadronCursorSnapshot.ActivationFlags.AutoSelect);
    }

    public void ChangeToArmyCutForestCursor(Cyrotor.Mercury.Simulation.SimulationEntityGUID armyGUID) => this.ChangeCursor(typeof (ArmyCutForestCursor), armyGUID);

    public void ChangeToArmyStealTerritoryCursor(
      Cyrotor.Mercury.Simulation.SimulationEntityGUID armyGUID)
    {
      this.ChangeCursor(typeof (ArmyStealTerritoryCursor), armyGUID);
    }

    /// <summary>
    /// Mirrors ChangeToArmyCursor: an existing SquadronCursor or subclass only swaps its entity,
    /// with no activation or CursorChange.
    /// </summary>
    public void ChangeToSquadronCursor(Cyrotor.Mercury.Simulation.SimulationEntityGUID squadronGUID)
    {
      if (this.CurrentCursor is SquadronCursor currentCursor)
        currentCursor.ChangeEntity(squadronGUID);
      else
        this.ChangeCursor(typeof (SquadronCursor), squadronGUID);
    }

    /// <summary>
    /// Like the army move switch: activation first, then the unit selection is written into the
    /// cursor's array, grown when the count reaches its length. No pathfinding refresh follows.
    /// </summary>
    public void ChangeToSquadronFlyCursor(
      Cyrotor.Mercury.Simulation.SimulationEntityGUID squadronGUID,
      Cyrotor.Mercury.Simulation.SimulationEntityGUID[] selectedUnitsGUID,
      int selectedUnitCount)
    {
      this.ChangeCursor(typeof (SquadronFlyCursor), squadronGUID);
      SquadronFlyCursor currentCursor = this.CurrentCursor as SquadronFlyCursor;
      currentCursor.SelectedUnitCount = selectedUnitCount;
      if (selectedUnitCount >= currentCursor.SelectedUnits.Length)
        Array.Resize<Cyrotor.Mercury.Simulation.SimulationEntityGUID>(ref currentCursor.SelectedUnits, selectedUnitCount);
      selectedUnitsGUID.CopyTo<Cyrotor.Mercury.Simulation.SimulationEntityGUID>(ref currentCursor.SelectedUnits, 0);
    }

    /// <summary>
    /// The exact type test keeps subclasses of BattleReportCursor out of the in-place path, since
    /// the pattern match alone would accept them; they go through a full ChangeCursor. The same
    /// battle returns with no event. A different battle is swapped in place and CursorChange is
    /// raised even though the instance did not change.
    /// </summary>
    public void ChangeToBattleReportCursor(Cyrotor.Mercury.Simulation.SimulationEntityGUID battleGuid)
    {
      if (this.CurrentCursor is BattleReportCursor currentCursor && currentCursor.GetType() == typeof (BattleReportCursor))
      {
        if (battleGuid == currentCursor.BattleGuid)
          return;
        currentCursor.ChangeBattleReport(battleGuid);
        if (this.CursorChange == null)
          return;
        this.CursorChange((Cyrotor.Mercury.Presentation.Cursor) currentCursor);
      }
      else
        this.ChangeCursor(typeof (BattleReportCursor), battleGuid);
    }

    /// <summary>
    /// A BattleUnitCursor showing the same unit in the same battle is left alone, and a different
    /// unit is swapped in place without an event. Otherwise the cursor is switched by hand with
    /// ChangeSelectedBattleUnit in place of Activate, and CursorChange is raised.
    /// </summary>
    public void ChangeToBattleReportUnitCursor(PresentationBattleUnit presentationBattleUnit)
    {
      if (this.CurrentCursor is BattleUnitCursor currentCursor)
      {
        if (currentCursor.BattleUnitGuid == (Cyrotor.Mercury.Simulation.SimulationEntityGUID) presentationBattleUnit.SimulationEntityGuid && currentCursor.BattleGuid == presentationBattleUnit.PresentationBattle.BattleGuid)
          return;
        currentCursor.ChangeSelectedBattleUnit(presentationBattleUnit);
      }
      else
      {
        if (this.CurrentCursor != null)
          this.CurrentCursor.Deactivate();
        this.CurrentCursor = this.GetOrCreateCursor(typeof (BattleUnitCursor));
        (this.CurrentCursor as BattleUnitCursor).ChangeSelectedBattleUnit(presentationBattleUnit);
        if (this.CursorChange == null)
          return;
        this.CursorChange(this.CurrentCursor);
      }
    }

    /// <summary>
    /// Same pattern as the battle unit switch, keyed on participant GUID and battle GUID, with
    /// ChangeSelectedParticipant doing the work that Activate does elsewhere.
    /// </summary>
    public void ChangeToBattleReportParticipantCursor(
      PresentationParticipant presentationParticipant)
    {
      if (this.CurrentCursor is BattleReportParticipantCursor currentCursor)
      {
        if (currentCursor.ParticipantGuid == (Cyrotor.Mercury.Simulation.SimulationEntityGUID) presentationParticipant.SimulationEntityGuid && currentCursor.BattleGuid == (Cyrotor.Mercury.Simulation.SimulationEntityGUID) presentationParticipant.BattleGuid)
          return;
        currentCursor.ChangeSelectedParticipant(presentationParticipant);
      }
      else
      {
        if (this.CurrentCursor != null)
          this.CurrentCursor.Deactivate();
        this.CurrentCursor = this.GetOrCreateCursor(typeof (BattleReportParticipantCursor));
        (this.CurrentCursor as BattleReportParticipantCursor).ChangeSelectedParticipant(presentationParticipant);
        if (this.CursorChange == null)
          return;
        this.CursorChange(this.CurrentCursor);
      }
    }

    /// <summary>
    /// No equality check is made, so an existing external support cursor is always forwarded the
    /// new pair, even when it is unchanged. A new cursor is set up by ChangeSelectedExternalSupport
    /// and announced through CursorChange.
    /// </summary>
    public void ChangeToBattleReportExternalSupportCursor(
      Cyrotor.Mercury.Simulation.SimulationEntityGUID battleGuid,
      Cyrotor.Mercury.Simulation.SimulationEntityGUID externalSupportGuid)
    {
      if (this.CurrentCursor is BattleReportExternalSupportCursor currentCursor)
      {
        currentCursor.ChangeSelectedExternalSupport(battleGuid, externalSupportGuid);
      }
      else
      {
        if (this.CurrentCursor != null)
          this.CurrentCursor.Deactivate();
        this.CurrentCursor = this.GetOrCreateCursor(typeof (BattleReportExternalSupportCursor));
        currentCursor = this.CurrentCursor as BattleReportExternalSupportCursor;
        currentCursor.ChangeSelectedExternalSupport(battleGuid, externalSupportGuid);
        if (this.CursorChange == null)
          return;
        this.CursorChange((Cyrotor.Mercury.Presentation.Cursor) currentCursor);
      }
    }

    /// <summary>
    /// The settle type is set before Activate so activation sees it. The drag state is reset before
    /// CursorChange here, while ChangeCursor raises the event first.
    /// </summary>
    public void ChangeToSettlementPlacementCursor(
      Cyrotor.Mercury.Simulation.SimulationEntityGUID armyGUID,
      SettlementPlacementCursor.SettleType settleType)
    {
      if (this.CurrentCursor != null)
        this.CurrentCursor.Deactivate();
      this.CurrentCursor = this.GetOrCreateCursor(typeof (SettlementPlacementCursor));
      SettlementPlacementCursor currentCursor = this.CurrentCursor as SettlementPlacementCursor;
      currentCursor.SetSettleType(settleType);
      currentCursor.Activate(armyGUID);
      this.ResetCursorInfoPerMouseButton();
      if (this.CursorChange == null)
        return;
      this.CursorChange(this.CurrentCursor);
    }

    /// <summary>
    /// Reuses a current DefaultCursor and only creates one with a zero GUID when another cursor is
    /// active. By default it also clears the unit definition queued for spawning; passing false
    /// keeps the queued definition.
    /// </summary>
    public void ChangeToDefaultCursor(bool resetUnitDefinition = true)
    {
      DefaultCursor cursor = this.CurrentCursor as DefaultCursor;
      if (cursor == null)
      {
        this.ChangeCursor(typeof (DefaultCursor), (Cyrotor.Mercury.Simulation.SimulationEntityGUID) 0UL);
        cursor = this.CurrentCursor as DefaultCursor;
      }
      if (!resetUnitDefinition)
        return;
      cursor.SetNextUnitDefintionToSpawn(Cyrotor.StaticString.Empty);
    }

    /// <summary>
    /// Same reuse as the other overload, but it queues the given unit definition on the default
    /// cursor.
    /// </summary>
    public void ChangeToDefaultCursor(Cyrotor.StaticString unitDefinition)
    {
      DefaultCursor cursor = this.CurrentCursor as DefaultCursor;
      if (cursor == null)
      {
        this.ChangeCursor(typeof (DefaultCursor), (Cyrotor.Mercury.Simulation.SimulationEntityGUID) 0UL);
        cursor = this.CurrentCursor as DefaultCursor;
      }
      cursor.SetNextUnitDefintionToSpawn(unitDefinition);
    }

    public void ChangeToRallyTerritoryCursor(
      Cyrotor.Mercury.Simulation.SimulationEntityGUID settlementGUID)
    {
      this.ChangeCursor(typeof (RallyTerritoryCursor), settlementGUID);
    }

    /// <summary>
    /// Does nothing when diplomacy is disabled for the scenario. A new cursor takes the GUID of the
    /// empire at otherEmpireIndex from the game snapshot, while a reused one keeps its activation
    /// and only has the empire selected again.
    /// </summary>
    public void ChangeToDiplomaticCursor(int otherEmpireIndex)
    {
      if (!ScenarioUtils.IsDiplomacyEnabled)
        return;
      DiplomaticCursor_SelectedEmpire diplomaticCursorSelectedEmpire = this.CurrentCursor as DiplomaticCursor_SelectedEmpire;
      if (diplomaticCursorSelectedEmpire == null)
      {
        EmpireInfo empireInfo = Snapshots.GameSnapshot.PresentationData.EmpireInfo[otherEmpireIndex];
        this.ChangeCursor(typeof (DiplomaticCursor_SelectedEmpire), empireInfo.SimulationEntityGuid);
        diplomaticCursorSelectedEmpire = this.CurrentCursor as DiplomaticCursor_SelectedEmpire;
      }
      diplomaticCursorSelectedEmpire.SelectEmpire(otherEmpireIndex);
    }

    /// <summary>
    /// The tutorial completion callback fires before the cursor change, even when the grievance
    /// cursor is reused. The grievance is applied after the empire is selected.
    /// </summary>
    public void ChangeToDiplomaticCursor(
      int otherEmpireIndex,
      DiplomaticGrievanceSelection grievanceSelection)
    {
      if (!ScenarioUtils.IsDiplomacyEnabled)
        return;
      Presentation.PresentationTutorialController.OnCompletionActionCallback(TutorialCompletionActionType.DiplomaticCursorExchangeGrievance, Cyrotor.Mercury.Simulation.SimulationEntityGUID.Zero, true);
      DiplomaticCursor_SelectedGrievance cursorSelectedGrievance = this.CurrentCursor as DiplomaticCursor_SelectedGrievance;
      if (cursorSelectedGrievance == null)
      {
        this.ChangeCursor(typeof (DiplomaticCursor_SelectedGrievance), Cyrotor.Mercury.Simulation.SimulationEntityGUID.Zero);
        cursorSelectedGrievance = this.CurrentCursor as DiplomaticCursor_SelectedGrievance;
      }
      cursorSelectedGrievance.SelectEmpire(otherEmpireIndex);
      cursorSelectedGrievance.SelectGrievance(ref grievanceSelection);
    }

    /// <summary>
    /// Dispatches on the optional grievance: with a value it goes to the grievance overload,
    /// otherwise to the plain empire selection.
    /// </summary>
    public void ChangeToDiplomaticCursor(
      int otherEmpireIndex,
      DiplomaticGrievanceSelection? grievanceSelection)
    {
      if (grievanceSelection.HasValue)
        this.ChangeToDiplomaticCursor(otherEmpireIndex, grievanceSelection.Value);
      else
        this.ChangeToDiplomaticCursor(otherEmpireIndex);
    }

    /// <summary>
    /// Same reuse pattern as the grievance overload, with the demand applied after the empire
    /// selection.
    /// </summary>
    public void ChangeToDiplomaticCursor(
      int otherEmpireIndex,
      DiplomaticDemandSelection demandSelection)
    {
      if (!ScenarioUtils.IsDiplomacyEnabled)
        return;
      DiplomaticCursor_SelectedDemand cursorSelectedDemand = this.CurrentCursor as DiplomaticCursor_SelectedDemand;
      if (cursorSelectedDemand == null)
      {
        this.ChangeCursor(typeof (DiplomaticCursor_SelectedDemand), Cyrotor.Mercury.Simulation.SimulationEntityGUID.Zero);
        cursorSelectedDemand = this.CurrentCursor as DiplomaticCursor_SelectedDemand;
      }
      cursorSelectedDemand.SelectEmpire(otherEmpireIndex);
      cursorSelectedDemand.SelectDemand(ref demandSelection);
    }

    /// <summary>
    /// If the local empire cannot trade with the target, a warning is logged and the call falls
    /// back to the plain selected-empire cursor. Otherwise the extractor cursor is reused or
    /// created with a zero GUID, then given the empire and the extractor.
    /// </summary>
    public void ChangeToDiplomaticCursor(
      int otherEmpireIndex,
      Cyrotor.Mercury.Simulation.SimulationEntityGUID extractorGuid)
    {
      if (!ScenarioUtils.IsDiplomacyEnabled)
        return;
      if (!GameUtils.Diplomacy.CanMajorEmpireTradeWith(otherEmpireIndex))
      {
        Cyrotor.Diagnostics.LogWarning("You may not select an Extractor with an Empire you cannot trade with.");
        this.ChangeToDiplomaticCursor(otherEmpireIndex);
      }
      else
      {
        DiplomaticCursor_SelectedExtractor cursorSelectedExtractor = this.CurrentCursor as DiplomaticCursor_SelectedExtractor;
        if (cursorSelectedExtractor == null)
        {
          this.ChangeCursor(typeof (DiplomaticCursor_SelectedExtractor), Cyrotor.Mercury.Simulation.SimulationEntityGUID.Zero);
          cursorSelectedExtractor = this.CurrentCursor as DiplomaticCursor_SelectedExtractor;
        }
        cursorSelectedExtractor.SelectEmpire(otherEmpireIndex);
        cursorSelectedExtractor.SelectExtractor(extractorGuid);
      }
    }

    /// <summary>
    /// Same trade gate and fallback as the extractor overload, but the selection is an available
    /// trade road passed by reference.
    /// </summary>
    public void ChangeToDiplomaticCursor(
      int otherEmpireIndex,
      ref AvailableTradeRoadInfo availableTradeRoadInfo)
    {
      if (!ScenarioUtils.IsDiplomacyEnabled)
        return;
      if (!GameUtils.Diplomacy.CanMajorEmpireTradeWith(otherEmpireIndex))
      {
        Cyrotor.Diagnostics.LogWarning("You may not select an Extractor with an Empire you cannot trade with.");
        this.ChangeToDiplomaticCursor(otherEmpireIndex);
      }
      else
      {
        DiplomaticCursor_SelectedExtractor cursorSelectedExtractor = this.CurrentCursor as DiplomaticCursor_SelectedExtractor;
        if (cursorSelectedExtractor == null)
        {
          this.ChangeCursor(typeof (DiplomaticCursor_SelectedExtractor), Cyrotor.Mercury.Simulation.SimulationEntityGUID.Zero);
          cursorSelectedExtractor = this.CurrentCursor as DiplomaticCursor_SelectedExtractor;
        }
        cursorSelectedExtractor.SelectEmpire(otherEmpireIndex);
        cursorSelectedExtractor.SelectAvailableTradeRoad(ref availableTradeRoadInfo);
      }
    }

    /// <summary>
    /// Also gated on trade permission with the same fallback; the trade cursor is reused or
    /// created, and the empire is selected on it each call.
    /// </summary>
    public void ChangeToDiplomaticTradeCursor(int otherEmpireIndex)
    {
      if (!ScenarioUtils.IsDiplomacyEnabled)
        return;
      if (!GameUtils.Diplomacy.CanMajorEmpireTradeWith(otherEmpireIndex))
      {
        Cyrotor.Diagnostics.LogWarning("You may not start trading with an Empire you cannot trade with.");
        this.ChangeToDiplomaticCursor(otherEmpireIndex);
      }
      else
      {
        DiplomaticCursor_Trade diplomaticCursorTrade = this.CurrentCursor as DiplomaticCursor_Trade;
        if (diplomaticCursorTrade == null)
        {
          this.ChangeCursor(typeof (DiplomaticCursor_Trade), Cyrotor.Mercury.Simulation.SimulationEntityGUID.Zero);
          diplomaticCursorTrade = this.CurrentCursor as DiplomaticCursor_Trade;
        }
        diplomaticCursorTrade.SelectEmpire(otherEmpireIndex);
      }
    }

    public void ChangeToReligionCursor() => this.ChangeCursor(typeof (ReligionCursor), Cyrotor.Mercury.Simulation.SimulationEntityGUID.Zero);

    public void ChangeToSocietyCursor() => this.ChangeCursor(typeof (SocietyCursor), Cyrotor.Mercury.Simulation.SimulationEntityGUID.Zero);

    /// <summary>
    /// Content and target filter are written before Activate so activation sees them. CursorChange
    /// fires before the drag reset, as in ChangeCursor.
    /// </summary>
    public void ChangeToPingCursor(
      PingContent content,
      PingTargetFilter targetFilter = PingTargetFilter.None)
    {
      if (this.CurrentCursor != null)
        this.CurrentCursor.Deactivate();
      this.CurrentCursor = this.GetOrCreateCursor(typeof (PingCursor));
      PingCursor currentCursor = this.CurrentCursor as PingCursor;
      currentCursor.PingContent = content;
      currentCursor.PingTargetFilter = targetFilter;
      currentCursor.Activate(Cyrotor.Mercury.Simulation.SimulationEntityGUID.Zero);
      if (this.CursorChange != null)
        this.CursorChange(this.CurrentCursor);
      this.ResetCursorInfoPerMouseButton();
    }

    public void ChangeToInfluenceBombSocietyCursor() => this.ChangeCursor(typeof (CulturalAffinityAbilitySocietyCursor), Cyrotor.Mercury.Simulation.SimulationEntityGUID.Zero);

    public void ChangeToResourceDepositInvestmentCursor() => this.ChangeCursor(typeof (ResourceDepositeInvestmentCursor), Cyrotor.Mercury.Simulation.SimulationEntityGUID.Zero);

    /// <summary>
    /// The definition name and buyout action are set before Activate with the settlement GUID, and
    /// the buyout action defaults to ResourceTakeShare. The same shape repeats for the camp
    /// relocation, ruin clearing, train station and terraformation switches.
    /// </summary>
    public void ChangeToDistrictPlacementCursor(
      Cyrotor.Mercury.Simulation.SimulationEntityGUID settlementGUID,
      Cyrotor.StaticString districtDefinitionName,
      ActionType buyoutActionType = ActionType.ResourceTakeShare)
    {
      if (this.CurrentCursor != null)
        this.CurrentCursor.Deactivate();
      this.CurrentCursor = this.GetOrCreateCursor(typeof (DistrictPlacementCursor));
      DistrictPlacementCursor currentCursor = this.CurrentCursor as DistrictPlacementCursor;
      currentCursor.ConstructibleDefinitionName = districtDefinitionName;
      currentCursor.BuyoutActionType = buyoutActionType;
      currentCursor.Activate(settlementGUID);
      this.ResetCursorInfoPerMouseButton();
      if (this.CursorChange == null)
        return;
      this.CursorChange(this.CurrentCursor);
    }

    public void ChangeToCampRelocationCursor(
      Cyrotor.Mercury.Simulation.SimulationEntityGUID settlementGUID,
      Cyrotor.StaticString constructibleActionName,
      ActionType buyoutActionType = ActionType.ResourceTakeShare)
    {
      if (this.CurrentCursor != null)
        this.CurrentCursor.Deactivate();
      this.CurrentCursor = this.GetOrCreateCursor(typeof (CampRelocationCursor));
      CampRelocationCursor currentCursor = this.CurrentCursor as CampRelocationCursor;
      currentCursor.ConstructibleDefinitionName = constructibleActionName;
      currentCursor.BuyoutActionType = buyoutActionType;
      currentCursor.Activate(settlementGUID);
      this.ResetCursorInfoPerMouseButton();
      if (this.CursorChange == null)
        return;
      this.CursorChange(this.CurrentCursor);
    }

    public void ChangeToCleanRuinPlacementCursor(
      Cyrotor.Mercury.Simulation.SimulationEntityGUID settlementGUID,
      Cyrotor.StaticString constructibleActionName,
      ActionType buyoutActionType = ActionType.ResourceTakeShare)
    {
      if (this.CurrentCursor != null)
        this.CurrentCursor.Deactivate();
      this.CurrentCursor = this.GetOrCreateCursor(typeof (CleanRuinPlacementCursor));
      CleanRuinPlacementCursor currentCursor = this.CurrentCursor as CleanRuinPlacementCursor;
      currentCursor.ConstructibleDefinitionName = constructibleActionName;
      currentCursor.BuyoutActionType = buyoutActionType;
      currentCursor.Activate(settlementGUID);
      this.ResetCursorInfoPerMouseButton();
      if (this.CursorChange == null)
        return;
      this.CursorChange(this.CurrentCursor);
    }

    /// <summary>
    /// The same settlement returns at once; a different one is swapped in place through ChangeCity
    /// without reactivation or CursorChange.
    /// </summary>
    public void ChangeToSettlementCursor(
      Cyrotor.Mercury.Simulation.SimulationEntityGUID settlementGUID)
    {
      if (this.CurrentCursor is SettlementCursor currentCursor)
      {
        if (currentCursor.SettlementGUID == settlementGUID)
          return;
        currentCursor.ChangeCity(settlementGUID);
      }
      else
        this.ChangeCursor(typeof (SettlementCursor), settlementGUID);
    }

    public void ChangeToTrainStationPlacementCursor(
      Cyrotor.Mercury.Simulation.SimulationEntityGUID settlementGUID,
      Cyrotor.StaticString districtDefinitionName,
      ActionType buyoutActionType = ActionType.ResourceTakeShare)
    {
      if (this.CurrentCursor != null)
        this.CurrentCursor.Deactivate();
      this.CurrentCursor = this.GetOrCreateCursor(typeof (TrainStationPlacementCursor));
      TrainStationPlacementCursor currentCursor = this.CurrentCursor as TrainStationPlacementCursor;
      currentCursor.ConstructibleDefinitionName = districtDefinitionName;
      currentCursor.BuyoutActionType = buyoutActionType;
      currentCursor.Activate(settlementGUID);
      this.ResetCursorInfoPerMouseButton();
      if (this.CursorChange == null)
        return;
      this.CursorChange(this.CurrentCursor);
    }

    public void ChangeToTerraformationPlacementCursor(
      Cyrotor.Mercury.Simulation.SimulationEntityGUID settlementGUID,
      Cyrotor.StaticString terraformationDefinitionName,
      ActionType buyoutActionType = ActionType.ResourceTakeShare)
    {
      if (this.CurrentCursor != null)
        this.CurrentCursor.Deactivate();
      this.CurrentCursor = this.GetOrCreateCursor(typeof (TerraformationPlacementCursor));
      TerraformationPlacementCursor currentCursor = this.CurrentCursor as TerraformationPlacementCursor;
      currentCursor.ConstructibleDefinitionName = terraformationDefinitionName;
      currentCursor.BuyoutActionType = buyoutActionType;
      currentCursor.Activate(settlementGUID);
      this.ResetCursorInfoPerMouseButton();
      if (this.CursorChange == null)
        return;
      this.CursorChange(this.CurrentCursor);
    }

    public void ChangeToTerritoryAttachmentCursor(
      Cyrotor.Mercury.Simulation.SimulationEntityGUID settlementGUID)
    {
      this.ChangeCursor(typeof (TerritoryAttachmentCursor), settlementGUID);
    }

    /// <summary>
    /// Unlike the move and fly switches, the unit selection is written before Activate, so
    /// activation already sees the selected units.
    /// </summary>
    public void ChangeToArmyTransferUnitsCursor(
      Cyrotor.Mercury.Simulation.SimulationEntityGUID armyGUID,
      Cyrotor.Mercury.Simulation.SimulationEntityGUID[] selectedUnitsGUID,
      int selectedUnitCount)
    {
      if (this.CurrentCursor != null)
        this.CurrentCursor.Deactivate();
      this.CurrentCursor = this.GetOrCreateCursor(typeof (ArmyTransferUnitsCursor));
      ArmyTransferUnitsCursor currentCursor = this.CurrentCursor as ArmyTransferUnitsCursor;
      currentCursor.SelectedUnitCount = selectedUnitCount;
      if (selectedUnitCount >= currentCursor.SelectedUnits.Length)
        Array.Resize<Cyrotor.Mercury.Simulation.SimulationEntityGUID>(ref currentCursor.SelectedUnits, selectedUnitCount);
      selectedUnitsGUID.CopyTo<Cyrotor.Mercury.Simulation.SimulationEntityGUID>(ref currentCursor.SelectedUnits, 0);
      this.CurrentCursor.Activate(armyGUID);
      if (this.CursorChange != null)
        this.CursorChange(this.CurrentCursor);
      this.ResetCursorInfoPerMouseButton();
    }

    /// <summary>
    /// Here the selection is filled in after ChangeCursor has activated the cursor, and no refresh
    /// call follows.
    /// </summary>
    public void ChangeToSquadronTransferUnitsCursor(
      Cyrotor.Mercury.Simulation.SimulationEntityGUID squadronGUID,
      Cyrotor.Mercury.Simulation.SimulationEntityGUID[] selectedUnitsGUID,
      int selectedUnitCount)
    {
      this.ChangeCursor(typeof (SquadronTransferUnitsCursor), squadronGUID);
      SquadronTransferUnitsCursor currentCursor = this.CurrentCursor as SquadronTransferUnitsCursor;
      currentCursor.SelectedUnitCount = selectedUnitCount;
      if (selectedUnitCount >= currentCursor.SelectedUnits.Length)
        Array.Resize<Cyrotor.Mercury.Simulation.SimulationEntityGUID>(ref currentCursor.SelectedUnits, selectedUnitCount);
      selectedUnitsGUID.CopyTo<Cyrotor.Mercury.Simulation.SimulationEntityGUID>(ref currentCursor.SelectedUnits, 0);
    }

    public void ChangeToDestinationAirportSelectionCursor(
      Cyrotor.Mercury.Simulation.SimulationEntityGUID armyGUID)
    {
      this.ChangeCursor(typeof (DestinationAirportSelectionCursor), armyGUID);
    }

    public void ChangeToGiveCampCursor(
      Cyrotor.Mercury.Simulation.SimulationEntityGUID armyGUID)
    {
      this.ChangeCursor(typeof (GiveCampCursor), armyGUID);
    }

    /// <summary>
    /// When no settlement is given, the default GUID is what Activate receives.
    /// </summary>
    public void ChangeToEmpireWideConstructionPlacementCursor(
      Cyrotor.StaticString empireWideConstructionName,
      Cyrotor.Mercury.Simulation.SimulationEntityGUID settlementGUID = default (Cyrotor.Mercury.Simulation.SimulationEntityGUID))
    {
      if (this.CurrentCursor != null)
        this.CurrentCursor.Deactivate();
      this.CurrentCursor = this.GetOrCreateCursor(typeof (EmpireWideConstructionPlacementCursor));
      EmpireWideConstructionPlacementCursor currentCursor = this.CurrentCursor as EmpireWideConstructionPlacementCursor;
      currentCursor.ConstructibleDefinitionName = empireWideConstructionName;
      currentCursor.Activate(settlementGUID);
      this.ResetCursorInfoPerMouseButton();
      if (this.CursorChange == null)
        return;
      this.CursorChange(this.CurrentCursor);
    }

    /// <summary>
    /// The early return avoids deactivating and reactivating a cursor that is already of this type;
    /// the timemap, vision debug, district painter and editor district removal switches follow the
    /// same guard.
    /// </summary>
    public void ChangeToCuriositySpawnCursor()
    {
      if (this.CurrentCursor is CuriositySpawnCursor)
        return;
      this.ChangeCursor(typeof (CuriositySpawnCursor), Cyrotor.Mercury.Simulation.SimulationEntityGUID.Zero);
    }

    public void ChangeToTimemapCursor()
    {
      if (this.CurrentCursor is TimemapCursor)
        return;
      this.ChangeCursor(typeof (TimemapCursor), Cyrotor.Mercury.Simulation.SimulationEntityGUID.Zero);
    }

    public void ChangeToVisionDebugCursor()
    {
      if (this.CurrentCursor is VisionDebugCursor)
        return;
      this.ChangeCursor(typeof (VisionDebugCursor), Cyrotor.Mercury.Simulation.SimulationEntityGUID.Zero);
    }

    public void ChangeToDistrictPainterCursor()
    {
      if (this.CurrentCursor is DistrictPainterCursor)
        return;
      this.ChangeCursor(typeof (DistrictPainterCursor), Cyrotor.Mercury.Simulation.SimulationEntityGUID.Zero);
    }

    /// <summary>
    /// The editor placement switches set their mode fields before Activate with a zero GUID or the
    /// given settlement, then reset drag state and raise CursorChange.
    /// </summary>
    public void ChangeToEditorSettlementPlacementCursor(int empireIndex, bool isCity)
    {
      if (this.CurrentCursor != null)
        this.CurrentCursor.Deactivate();
      this.CurrentCursor = this.GetOrCreateCursor(typeof (EditorSettlementPlacementCursor));
      EditorSettlementPlacementCursor currentCursor = this.CurrentCursor as EditorSettlementPlacementCursor;
      currentCursor.EmpireIndex = empireIndex;
      currentCursor.IsCity = isCity;
      currentCursor.Activate(Cyrotor.Mercury.Simulation.SimulationEntityGUID.Zero);
      this.ResetCursorInfoPerMouseButton();
      if (this.CursorChange == null)
        return;
      this.CursorChange(this.CurrentCursor);
    }

    public void ChangeToEditorDistrictPlacementCursor(
      Cyrotor.Mercury.Simulation.SimulationEntityGUID settlementGUID,
      Cyrotor.StaticString districtDefinitionName,
      EditorDistrictPlacementCursor.Actions action)
    {
      if (this.CurrentCursor != null)
        this.CurrentCursor.Deactivate();
      this.CurrentCursor = this.GetOrCreateCursor(typeof (EditorDistrictPlacementCursor));
      EditorDistrictPlacementCursor currentCursor = this.CurrentCursor as EditorDistrictPlacementCursor;
      currentCursor.DistrictDefinitionName = districtDefinitionName;
      currentCursor.Action = action;
      currentCursor.Activate(settlementGUID);
      this.ResetCursorInfoPerMouseButton();
      if (this.CursorChange == null)
        return;
      this.CursorChange(this.CurrentCursor);
    }

    public void ChangeToEditorRemoveDistrictCursor()
    {
      if (this.CurrentCursor is EditorRemoveDistrictCursor)
        return;
      this.ChangeCursor(typeof (EditorRemoveDistrictCursor), Cyrotor.Mercury.Simulation.SimulationEntityGUID.Zero);
    }

    public void ChangeToEditorTerritoryAttachementCursor(
      Cyrotor.Mercury.Simulation.SimulationEntityGUID settlementGUID,
      EditorTerritoryAttachementCursor.Operations operation)
    {
      if (this.CurrentCursor != null)
        this.CurrentCursor.Deactivate();
      this.CurrentCursor = this.GetOrCreateCursor(typeof (EditorTerritoryAttachementCursor));
      EditorTerritoryAttachementCursor currentCursor = this.CurrentCursor as EditorTerritoryAttachementCursor;
      currentCursor.Operation = operation;
      currentCursor.Activate(settlementGUID);
      this.ResetCursorInfoPerMouseButton();
      if (this.CursorChange == null)
        return;
      this.CursorChange(this.CurrentCursor);
    }

    public void ChangeToEditorArmyPlacementCursor(
      int empireIndex,
      int animalGroupIndex,
      Cyrotor.StaticString unitDefinitionName)
    {
      if (this.CurrentCursor != null)
        this.CurrentCursor.Deactivate();
      this.CurrentCursor = this.GetOrCreateCursor(typeof (EditorArmyPlacementCursor));
      EditorArmyPlacementCursor currentCursor = this.CurrentCursor as EditorArmyPlacementCursor;
      currentCursor.EmpireIndex = empireIndex;
      currentCursor.AnimalGroupIndex = animalGroupIndex;
      currentCursor.SetUnitDefinition(unitDefinitionName);
      currentCursor.Activate(Cyrotor.Mercury.Simulation.SimulationEntityGUID.Zero);
      this.ResetCursorInfoPerMouseButton();
      if (this.CursorChange == null)
        return;
      this.CursorChange(this.CurrentCursor);
    }

    /// <summary>
    /// Returns the activated cursor so the caller can configure it further after the switch.
    /// </summary>
    public EditorPathCuriosityCursor ChangeToEditorPathCuriosityCursor()
    {
      if (this.CurrentCursor != null)
        this.CurrentCursor.Deactivate();
      this.CurrentCursor = this.GetOrCreateCursor(typeof (EditorPathCuriosityCursor));
      EditorPathCuriosityCursor currentCursor = this.CurrentCursor as EditorPathCuriosityCursor;
      currentCursor.Activate(Cyrotor.Mercury.Simulation.SimulationEntityGUID.Zero);
      this.ResetCursorInfoPerMouseButton();
      if (this.CursorChange != null)
        this.CursorChange(this.CurrentCursor);
      return currentCursor;
    }

    public void ChangeToEditorCuriosityCursor(
      EditorCuriosityCursor.Operations operation,
      Cyrotor.StaticString curiosityDefinitionName = default (Cyrotor.StaticString))
    {
      if (this.CurrentCursor != null)
        this.CurrentCursor.Deactivate();
      this.CurrentCursor = this.GetOrCreateCursor(typeof (EditorCuriosityCursor));
      EditorCuriosityCursor currentCursor = this.CurrentCursor as EditorCuriosityCursor;
      currentCursor.Operation = operation;
      currentCursor.CuriosityDefinitionName = curiosityDefinitionName;
      currentCursor.Activate(Cyrotor.Mercury.Simulation.SimulationEntityGUID.Zero);
      this.ResetCursorInfoPerMouseButton();
      if (this.CursorChange == null)
        return;
      this.CursorChange(this.CurrentCursor);
    }

    public void ChangeToEditorMinorFactionPlacementCursor(
      EditorMinorFactionPlacementCursor.Operations operation,
      Cyrotor.StaticString definitionName = default (Cyrotor.StaticString))
    {
      if (this.CurrentCursor != null)
        this.CurrentCursor.Deactivate();
      this.CurrentCursor = this.GetOrCreateCursor(typeof (EditorMinorFactionPlacementCursor));
      EditorMinorFactionPlacementCursor currentCursor = this.CurrentCursor as EditorMinorFactionPlacementCursor;
      currentCursor.Operation = operation;
      currentCursor.DefinitionName = definitionName;
      currentCursor.Activate(Cyrotor.Mercury.Simulation.SimulationEntityGUID.Zero);
      this.ResetCursorInfoPerMouseButton();
      if (this.CursorChange == null)
        return;
      this.CursorChange(this.CurrentCursor);
    }

    /// <summary>
    /// The empire, the explore or clear mode and the radius are all in place before Activate reads
    /// them.
    /// </summary>
    public void ChangeToEditorVisionCursor(int empireIndex, bool set, int radius)
    {
      if (this.CurrentCursor != null)
        this.CurrentCursor.Deactivate();
      this.CurrentCursor = this.GetOrCreateCursor(typeof (EditorVisionCursor));
      EditorVisionCursor currentCursor = this.CurrentCursor as EditorVisionCursor;
      currentCursor.EmpireIndex = empireIndex;
      currentCursor.SetExploration = set;
      currentCursor.Radius = radius;
      currentCursor.Activate(Cyrotor.Mercury.Simulation.SimulationEntityGUID.Zero);
      this.ResetCursorInfoPerMouseButton();
      if (this.CursorChange == null)
        return;
      this.CursorChange(this.CurrentCursor);
    }

    /// <summary>
    /// Null while the mouse is over something that covers the world or nothing is hovered;
    /// otherwise the entry with the lowest priority value after sorting.
    /// </summary>
    public PresentationEntity GetFirstTargetUnderMouse()
    {
      if (this.mouseCovered || this.HoveredPresentationEntites.Count <= 0)
        return (PresentationEntity) null;
      return this.HoveredPresentationEntites[0];
    }

    /// <summary>
    /// Tries candidate kinds in a fixed order and switches to the first match: battle unit,
    /// participant, battle at the highlighted hex, army or squadron, then settlement. A hovered
    /// army or squadron whose GUID is invalid on both sides ends the search without falling through
    /// to settlements.
    /// </summary>
    public void SelectFirstTargetUnderMouse()
    {
      if (this.mouseCovered)
        return;
      PresentationBattleUnit battleUnit;
      if (this.TryFindSelectableBattleUnit(out battleUnit))
      {
        this.ChangeToBattleReportUnitCursor(battleUnit);
      }
      else
      {
        PresentationParticipant participant;
        if (this.TryFindSelectableParticipant(out participant))
        {
          this.ChangeToBattleReportParticipantCursor(participant);
        }
        else
        {
          Cyrotor.Mercury.Simulation.SimulationEntityGUID battleGuid;
          if (this.TryFindSelectableBattle(out battleGuid))
          {
            this.ChangeToBattleReportCursor(battleGuid);
          }
          else
          {
            Cyrotor.Mercury.Simulation.SimulationEntityGUID armyGuid;
            Cyrotor.Mercury.Simulation.SimulationEntityGUID squadronGuid;
            if (this.TryFindSelectableMilitaryForce(out armyGuid, out squadronGuid))
            {
              if (armyGuid.IsValid)
              {
                this.ChangeToArmyCursor(armyGuid);
              }
              else
              {
                if (!squadronGuid.IsValid)
                  return;
                this.ChangeToSquadronCursor(squadronGuid);
              }
            }
            else
            {
              Cyrotor.Mercury.Simulation.SimulationEntityGUID settlementGuid;
              if (!this.TryFindSelectableSettlement(out settlementGuid))
                return;
              this.ChangeToSettlementCursor(settlementGuid);
            }
          }
        }
      }
    }

    /// <summary>
    /// Runs the same ordered search as SelectFirstTargetUnderMouse but only reports a settlement
    /// when no higher-ranked candidate exists. For example, an army on a city's hex makes this
    /// return Zero.
    /// </summary>
    public Cyrotor.Mercury.Simulation.SimulationEntityGUID FindSelectableSettlement()
    {
      if (this.mouseCovered)
        return Cyrotor.Mercury.Simulation.SimulationEntityGUID.Zero;
      PresentationBattleUnit battleUnit;
      PresentationParticipant participant;
      Cyrotor.Mercury.Simulation.SimulationEntityGUID battleGuid;
      Cyrotor.Mercury.Simulation.SimulationEntityGUID armyGuid;
      Cyrotor.Mercury.Simulation.SimulationEntityGUID squadronGuid;
      if (this.TryFindSelectableBattleUnit(out battleUnit) || this.TryFindSelectableParticipant(out participant) || this.TryFindSelectableBattle(out battleGuid) || this.TryFindSelectableMilitaryForce(out armyGuid, out squadronGuid))
        return Cyrotor.Mercury.Simulation.SimulationEntityGUID.Zero;
      Cyrotor.Mercury.Simulation.SimulationEntityGUID settlementGuid = Cyrotor.Mercury.Simulation.SimulationEntityGUID.Zero;
      return this.TryFindSelectableSettlement(out settlementGuid) ? settlementGuid : Cyrotor.Mercury.Simulation.SimulationEntityGUID.Zero;
    }

    /// <summary>
    /// Own settlements are always selectable. A settlement of a major empire, whose index is below
    /// NumberOfMajorEmpires, needs that empire to be known; any other needs its tile explored. With
    /// 4 major empires, a settlement owned by index 5 falls to the explored-tile check. An unknown
    /// GUID returns false.
    /// </summary>
    public bool IsSettlementSelectable(Cyrotor.Mercury.Simulation.SimulationEntityGUID settlementGuid)
    {
      GameSnapshot.Data presentationData = Snapshots.GameSnapshot.PresentationData;
      int forSettlement = presentationData.GetIndexForSettlement((ulong) settlementGuid);
      if (forSettlement < 0)
        return false;
      ref SettlementInfo settlementInfo = ref presentationData.SettlementInfo.Data[forSettlement];
      if ((int) settlementInfo.EmpireIndex == presentationData.LocalEmpireInfo.EmpireIndex)
        return true;
      return (int) settlementInfo.EmpireIndex < presentationData.NumberOfMajorEmpires ? GameUtils.IsMajorEmpireKnownByLocalEmpire((int) settlementInfo.EmpireIndex) : Presentation.PresentationVisibilityController.IsTileExplored(settlementInfo.TileIndex);
    }

    /// <summary>
    /// Same as GetFirstTargetUnderMouse, plus it returns null before the presentation has started.
    /// </summary>
    public PresentationEntity GetValidEntityUnderCursor()
    {
      if (!Presentation.HasBeenStarted || this.mouseCovered)
        return (PresentationEntity) null;
      return this.HoveredPresentationEntites.Count > 0 ? this.HoveredPresentationEntites[0] : (PresentationEntity) null;
    }

    /// <summary>
    /// Central switch used by most ChangeTo methods. It deactivates the old cursor, fetches the
    /// cached instance for the type and activates it with the selection. Listeners are notified
    /// before the per-button drag state is reset. Switching to the same type deactivates and
    /// reactivates that one instance.
    /// </summary>
    private void ChangeCursor(
      Type cursorType,
      Cyrotor.Mercury.Simulation.SimulationEntityGUID selection)
    {
      if (this.CurrentCursor != null)
        this.CurrentCursor.Deactivate();
      this.CurrentCursor = this.GetOrCreateCursor(cursorType);
      this.CurrentCursor.Activate(selection);
      if (this.CursorChange != null)
        this.CursorChange(this.CurrentCursor);
      this.ResetCursorInfoPerMouseButton();
    }

    /// <summary>
    /// Takes the first hovered battle unit that is alive and belongs to the local empire, is not
    /// stealthed, or stands on a detected tile. A stealthed enemy on an undetected tile is skipped
    /// and the scan continues.
    /// </summary>
    private bool TryFindSelectableBattleUnit(out PresentationBattleUnit result)
    {
      int empireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
      for (int index = 0; index < this.HoveredPresentationEntites.Count; ++index)
      {
        if (this.HoveredPresentationEntites[index] is PresentationBattleUnit presentationEntity && presentationEntity.BattleUnitInfo.BattleUnitState == BattleUnitState.Alive && (presentationEntity.EmpireIndex == empireIndex || !presentationEntity.BattleUnitInfo.IsStealth || Presentation.PresentationVisibilityController.IsTileDetected(presentationEntity.BattleUnitInfo.WorldPosition)))
        {
          result = presentationEntity;
          return true;
        }
      }

      result = (PresentationBattleUnit) null;
      return false;
    }

    /// <summary>
    /// Any participant qualifies; the first in hover order wins.
    /// </summary>
    private bool TryFindSelectableParticipant(out PresentationParticipant result)
    {
      for (int index = 0; index < this.HoveredPresentationEntites.Count; ++index)
      {
        if (this.HoveredPresentationEntites[index] is PresentationParticipant presentationEntity)
        {
          result = presentationEntity;
          return true;
        }
      }
      result = (PresentationParticipant) null;
      return false;
    }

    /// <summary>
    /// Looks up a battle at the highlighted hex only when that position is valid and the current
    /// cursor is not a BattleUnitCursor. While a battle unit is selected, clicking its hex
    /// therefore never selects the whole battle. The battle must also report a state valid for
    /// selection.
    /// </summary>
    private bool TryFindSelectableBattle(
      out Cyrotor.Mercury.Simulation.SimulationEntityGUID result)
    {
      if (this.CurrentHighlightedPosition.IsWorldPositionValid() && !(this.CurrentCursor is BattleUnitCursor))
      {
        PresentationBattle battleAt = Presentation.PresentationBattleReportController.GetBattleAt(this.CurrentHighlightedPosition);
        if (battleAt != null && battleAt.IsBattleStateValidForSelection)
        {
          result = battleAt.BattleGuid;
          return true;
        }
      }
      result = Cyrotor.Mercury.Simulation.SimulationEntityGUID.Zero;
      return false;
    }

    /// <summary>
    /// The first qualifying army or squadron in hover order wins, and at most one of the two
    /// outputs is set. An army counts unless its invisibility is available, it belongs to another
    /// empire and its tile is not detected; such an army is skipped. Squadrons count
    /// unconditionally.
    /// </summary>
    private bool TryFindSelectableMilitaryForce(
      out Cyrotor.Mercury.Simulation.SimulationEntityGUID armyGuid,
      out Cyrotor.Mercury.Simulation.SimulationEntityGUID squadronGuid)
    {
      armyGuid = Cyrotor.Mercury.Simulation.SimulationEntityGUID.Zero;
      squadronGuid = Cyrotor.Mercury.Simulation.SimulationEntityGUID.Zero;
      int empireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
      for (int index = 0; index < this.HoveredPresentationEntites.Count; ++index)
      {
        PresentationEntity hoveredPresentationEntite = this.HoveredPresentationEntites[index];
        if (hoveredPresentationEntite is PresentationArmy presentationArmy)
        {
          ref ArmyInfo armyInfo = ref presentationArmy.ArmyInfo;
          if (armyInfo.InvisibilityAvailability != UnitTagAvailability.Available || armyInfo.EmpireIndex == empireIndex || Presentation.PresentationVisibilityController.IsTileDetected(hoveredPresentationEntite.WorldPosition))
          {
            armyGuid = (Cyrotor.Mercury.Simulation.SimulationEntityGUID) presentationArmy.SimulationEntityGuid;
            break;
          }
        }
        else if (hoveredPresentationEntite is PresentationSquadron presentationSquadron)
        {
          squadronGuid = (Cyrotor.Mercury.Simulation.SimulationEntityGUID) presentationSquadron.SimulationEntityGuid;
          break;
        }
      }
      return armyGuid.IsValid || squadronGuid.IsValid;
    }

    /// <summary>
    /// The first district with a valid settlement and a real district type, or the first
    /// construction of any kind, ends the scan. That settlement must then pass
    /// IsSettlementSelectable. A construction with an invalid settlement GUID still stops the scan,
    /// and the result is false.
    /// </summary>
    private bool TryFindSelectableSettlement(
      out Cyrotor.Mercury.Simulation.SimulationEntityGUID result)
    {
      Cyrotor.Mercury.Simulation.SimulationEntityGUID settlementGuid = Cyrotor.Mercury.Simulation.SimulationEntityGUID.Zero;
      for (int index = 0; index < this.HoveredPresentationEntites.Count; ++index)
      {
        PresentationEntity hoveredPresentationEntite = this.HoveredPresentationEntites[index];
        if (hoveredPresentationEntite is PresentationDistrict presentationDistrict)
        {
          Cyrotor.Mercury.Simulation.SimulationEntityGUID districtSettlementGuid = presentationDistrict.SettlementGUID;
          if (districtSettlementGuid.IsValid && presentationDistrict.DistrictType != DistrictTypes.None)
          {
            settlementGuid = presentationDistrict.SettlementGUID;
            break;
          }
        }
        else if (hoveredPresentationEntite is PresentationConstruction presentationConstruction)
        {
          settlementGuid = presentationConstruction.SettlementGUID;
          break;
        }
      }
      if (settlementGuid.IsValid && this.IsSettlementSelectable(settlementGuid))
      {
        result = settlementGuid;
        return true;
      }
      result = Cyrotor.Mercury.Simulation.SimulationEntityGUID.Zero;
      return false;
    }

    /// <summary>
    /// Debug view that reads the under-cursor data through the registered controller, shows the
    /// current cursor's type and its own drawing, and optionally lists the filtered and unfiltered
    /// hovered entities.
    /// </summary>
    public void OnInspectorGUI()
    {
      if (this.HasBeenShutdown)
      {
        GUILayout.Label("Has been shut down.");
      }
      else
      {
        if (!this.HasBeenStarted)
        {
          GUILayout.Label("Has not been started yet.");
        }
        else
        {
          PresentationEntity hoveredEntity = Presentation.PresentationCursorController.GetValidEntityUnderCursor();
          WorldPosition currentHighlightedPosition = Presentation.PresentationCursorController.CurrentHighlightedPosition;
          if ((UnityEngine.Object) hoveredEntity != (UnityEngine.Object) null)
            GUILayout.Label("Highlighted Position: " + currentHighlightedPosition.ToString() + ", Index: " + currentHighlightedPosition.ToTileIndex().ToString() + "\n> " + hoveredEntity.ToString());
          else
            GUILayout.Label("Highlighted Position: " + currentHighlightedPosition.ToString() + ", Index: " + currentHighlightedPosition.ToTileIndex().ToString() + ")\n");
          Cyrotor.Mercury.Presentation.Cursor drawnCursor = this.CurrentCursor;
          if (drawnCursor != null)
          {
            GUILayout.Label(drawnCursor.GetType().FullName, "PopupWindow.MonospacedLabel");
            drawnCursor.OnDraw();
          }
          else
            GUILayout.Label("Current cursor is null.");
          GUILayout.Label("----------------------------------");
          // The toggle's new value is stored only after the section is drawn, so a click takes
          // effect on the next inspector repaint.
          bool showHoveredToggle = GUILayout.Toggle(this.showHovered, "Show hover Detail");
          if (this.showHovered)
          {
            GUILayout.Label(string.Format("HoveredPresentationEntites : {0}", (object) this.HoveredPresentationEntites.Count));
            GUILayout.Label("Filtered :");
            for (int index = 0; index < this.HoveredPresentationEntites.Count; ++index)
              this.HoveredPresentationEntites[index].OnInspectorGUI();
            GUILayout.Label(" ");
            GUILayout.Label("Not Filtered :");
            for (int index = 0; index < this.notFilteredPresentationEntity.Count; ++index)
            {
              PresentationEntity presentationEntity = this.notFilteredPresentationEntity[index];
              int cursorPriority;
              bool shouldAddToListIfNoPriority;
              presentationEntity.GetCursorInfo(out cursorPriority, out shouldAddToListIfNoPriority);
              presentationEntity.OnInspectorGUI();
            }
          }
          this.showHovered = showHoveredToggle;
        }
      }
    }

    /// <summary>
    /// Needs a started controller with a current cursor, since the ray uses the camera service and
    /// the cursor's layer mask. Hits without a PresentationCursorTarget, or whose target has no
    /// entity, are ignored. Entities are appended to the caller's list, which is not cleared here.
    /// </summary>
    public void FillWithRaycastedCursorTargets(
      Vector2 mousePosition,
      List<PresentationEntity> entities)
    {
      if (this.disableUnityRaycast)
        return;
      Ray ray = this.cameraGraphicService.Camera.ScreenPointToRay((Vector3) mousePosition);
      // A traverse-all cursor collects every hit along the ray, up to the five-entry buffer;
      // otherwise only the closest hit counts.
      if (this.CurrentCursor.TraverseAll)
      {
        int nonAlloc = UnityEngine.Physics.RaycastNonAlloc(ray, this.raycastResult, float.PositiveInfinity, this.CurrentCursor.LayerMask);
        for (int index = 0; index < nonAlloc; ++index)
        {
          PresentationCursorTarget cursorTarget = this.raycastResult[index].collider.gameObject.GetComponent<PresentationCursorTarget>();
          if (!((UnityEngine.Object) cursorTarget == (UnityEngine.Object) null) && !((UnityEngine.Object) cursorTarget.PresentationEntity == (UnityEngine.Object) null))
            entities.Add(cursorTarget.PresentationEntity);
        }
        // Used slots are reset afterwards so the buffer does not keep hit data, including collider
        // references, between calls.
        for (int index = 0; index < nonAlloc; ++index)
          this.raycastResult[index] = new RaycastHit();
      }
      else
      {
        RaycastHit hitInfo;
        if (!UnityEngine.Physics.Raycast(ray, out hitInfo, float.PositiveInfinity, this.CurrentCursor.LayerMask))
          return;
        PresentationCursorTarget cursorTarget = hitInfo.collider.gameObject.GetComponent<PresentationCursorTarget>();
        if (!((UnityEngine.Object) cursorTarget == (UnityEngine.Object) null) && !((UnityEngine.Object) cursorTarget.PresentationEntity == (UnityEngine.Object) null))
          entities.Add(cursorTarget.PresentationEntity);
      }
    }

    /// <summary>
    /// Rebuilds the list in place: duplicates of an entity already kept are dropped, and each
    /// entity reports its priority and whether it should be kept. The kept ones are sorted by
    /// ascending priority value. With input [A(2), B(1), A] and both kept, the result is [B, A].
    /// </summary>
    private void FilterAndSortPickedEntities(List<PresentationEntity> entities)
    {
      this.notFilteredPresentationEntity.Clear();
      this.presentationEntityWithPriorities.Clear();
      int entityCount = entities.Count;
      for (int entityIndex = 0; entityIndex < entityCount; ++entityIndex)
      {
        bool isDuplicate = false;
        for (int keptIndex = 0; keptIndex < this.presentationEntityWithPriorities.Length; ++keptIndex)
        {
          if ((UnityEngine.Object) this.presentationEntityWithPriorities.Data[keptIndex].Entity == (UnityEngine.Object) entities[entityIndex])
          {
            isDuplicate = true;
            break;
          }
        }
        if (!isDuplicate)
        {
          this.notFilteredPresentationEntity.Add(entities[entityIndex]);
          int cursorPriority;
          bool shouldAddToListIfNoPriority;
          entities[entityIndex].GetCursorInfo(out cursorPriority, out shouldAddToListIfNoPriority);
          // Entities that report false are still recorded in the unfiltered list for the inspector
          // but never reach the hovered list.
          if (shouldAddToListIfNoPriority)
          {
            PresentationCursorController.PresentationEntityWithPriority init = new PresentationCursorController.PresentationEntityWithPriority(entities[entityIndex], cursorPriority);
            this.presentationEntityWithPriorities.Add(ref init);
          }
        }
      }
      AllocFreeSorter.Sort<PresentationCursorController.PresentationEntityWithPriority>(this.presentationEntityWithPriorities.Data, this.presentationEntityWithPriorities.Length, PresentationCursorController.PresentationEntityWithPriority.CompareRefDelegate);
      entities.Clear();
      int keptCount = this.presentationEntityWithPriorities.Length;
      for (int index = 0; index < keptCount; ++index)
        entities.Add(this.presentationEntityWithPriorities.Data[index].Entity);
    }

    /// <summary>
    /// Returns the first hovered entity of type T in priority order, leaving the out value at
    /// default when none matches.
    /// </summary>
    private bool TryGetHoveredEntity<T>(out T hoveredEntity) where T : PresentationEntity
    {
      hoveredEntity = default (T);
      for (int index = 0; index < this.HoveredPresentationEntites.Count; ++index)
      {
        hoveredEntity = this.HoveredPresentationEntites[index] as T;
        if ((UnityEngine.Object) hoveredEntity != (UnityEngine.Object) null)
          return true;
      }
      return false;
    }

    public PresentationEntityFeedbackManager PresentationUnitFeedbackHolderManager => this.presentationUnitFeedbackHolderManager;

    /// <summary>
    /// Polls each render-context service once per frame until it exists, then waits for the action
    /// mapping service binding before reading the other services. The per-button state must exist
    /// before the final ChangeToDefaultCursor, because ChangeCursor reads its length. Registering
    /// as the global cursor controller happens just before signalling started.
    /// </summary>
    public override IEnumerator DoStart()
    {
      this.OnPresentationControllerStarting();
      this.terrainPickingService = RenderContextAccess.GetInstance<ITerrainPickingService>(RenderContext.Main);
      while (this.terrainPickingService == null)
      {
        yield return (object) null;
        this.terrainPickingService = RenderContextAccess.GetInstance<ITerrainPickingService>(RenderContext.Main);
      }
      this.cameraGraphicService = RenderContextAccess.GetInstance<CameraGraphicService>(RenderContext.Main);
      while ((UnityEngine.Object) this.cameraGraphicService == (UnityEngine.Object) null)
      {
        yield return (object) null;
        this.cameraGraphicService = RenderContextAccess.GetInstance<CameraGraphicService>(RenderContext.Main);
      }
      this.presentationUnitFeedbackHolderManager = RenderContextAccess.GetInstance<PresentationEntityFeedbackManager>(RenderContext.Main);
      while ((UnityEngine.Object) this.presentationUnitFeedbackHolderManager == (UnityEngine.Object) null)
      {
        yield return (object) null;
        this.presentationUnitFeedbackHolderManager = RenderContextAccess.GetInstance<PresentationEntityFeedbackManager>(RenderContext.Main);
      }
      yield return (object) Services.DoWaitForBindService<IActionMappingService>();
      this.effectMapperService = Services.GetService<IEffectMapperService>();
      this.inputService = Services.GetService<IInputService>();
      this.interactionService = Services.GetService<IInteractionService>();
      this.cursorInfoPerMouseButton = new Cyrotor.Mercury.Presentation.PresentationCursorController.CursorInfo[3]
      {
        new Cyrotor.Mercury.Presentation.PresentationCursorController.CursorInfo(MouseButton.Left),
        new Cyrotor.Mercury.Presentation.PresentationCursorController.CursorInfo(MouseButton.Middle),
        new Cyrotor.Mercury.Presentation.PresentationCursorController.CursorInfo(MouseButton.Right)
      };
      // Subscribes MessageHandler under this channel name; the two numeric arguments are passed
      // through to the interaction service as given.
      this.interactionID = this.interactionService.Subscribe("Presentation.Cursors", new InteractionManager.Callback(this.MessageHandler), (ushort) 500, (ushort) 1000);
      Presentation.PresentationCursorController = this;
      this.OnPresentationControllerStarted();
      this.ChangeToDefaultCursor(true);
    }

    /// <summary>
    /// Deactivates the current cursor and unsubscribes before dropping the global registration and
    /// clearing services and per-update state. The cached cursor instances are kept, so a later
    /// DoStart reuses them.
    /// </summary>
    public override IEnumerator DoShutdown()
    {
      if (this.CurrentCursor != null)
        this.CurrentCursor.Deactivate();
      if (this.interactionService != null)
        this.interactionService.Unsubscribe(this.interactionID);
      Presentation.PresentationCursorController = (PresentationCursorController) null;
      this.OnPresentationControllerShutdown();
      this.terrainPickingService = (ITerrainPickingService) null;
      this.cameraGraphicService = (CameraGraphicService) null;
      this.effectMapperService = (IEffectMapperService) null;
      this.inputService = (IInputService) null;
      this.CurrentCursor = (Cyrotor.Mercury.Presentation.Cursor) null;
      this.CurrentHighlightedPosition = new WorldPosition(0);
      this.HoveredPresentationEntites.Clear();
      this.nextHoveredPresentationEntities.Clear();
      this.interactionService = (IInteractionService) null;
      this.interactionID = new InteractionID();
      this.cursorInfoPerMouseButton = (Cyrotor.Mercury.Presentation.PresentationCursorController.CursorInfo[]) null;
      yield break;
    }

    /// <summary>
    /// The pick is seeded with the current hex and fills offsetCoords by reference; on a miss the
    /// old position stays and only the validity flag drops. Entities are gathered from the raycast
    /// and the tile, then filtered, but only when the hex is visible; otherwise the hovered list
    /// becomes empty. Cursor and listeners hear of a position or validity change before the hover
    /// change is announced.
    /// </summary>
    private void UpdateCursor(Vector3 mousePosition)
    {
      OffsetCoords offsetCoords = this.CurrentHighlightedPosition.ToHexagonOffsetCoords();
      bool isHexagonPicked = this.terrainPickingService.ScreenPositionToHexagonOffsetCoords((Vector2) mousePosition, ref offsetCoords);
      WorldPosition highlightedPosition = this.CurrentHighlightedPosition;
      bool highlightedPositionValidity = this.currentHighlightedPositionValidity;
      this.CurrentHighlightedPosition = isHexagonPicked ? new WorldPosition(offsetCoords) : this.CurrentHighlightedPosition;
      this.currentHighlightedPositionValidity = isHexagonPicked;
      this.nextHoveredPresentationEntities.Clear();
      if (Presentation.PresentationVisibilityController.IsTileVisible(this.CurrentHighlightedPosition))
      {
        this.FillWithRaycastedCursorTargets((Vector2) mousePosition, this.nextHoveredPresentationEntities);
        Presentation.PresentationEntityFactoryController.FillWithAllEntityAtPosition(this.CurrentHighlightedPosition, this.nextHoveredPresentationEntities);
        this.FilterAndSortPickedEntities(this.nextHoveredPresentationEntities);
      }
      // Must run before the events so handlers see the new hovered list; it also swaps the two
      // buffers when anything differs.
      bool andSwapList = this.GetIfSomethingChangeAndSwapList(ref this.HoveredPresentationEntites, ref this.nextHoveredPresentationEntities);
      if (highlightedPosition != this.CurrentHighlightedPosition || highlightedPositionValidity != this.currentHighlightedPositionValidity)
      {
        if (this.CurrentCursor != null)
          this.CurrentCursor.OnPositionChanged(this.CurrentHighlightedPosition, highlightedPosition);
        if (this.PositionChanged != null)
          this.PositionChanged(this.CurrentHighlightedPosition, highlightedPosition);
      }
      if (!andSwapList || this.HoveredPresentationEntitiesChange == null)
        return;
      this.HoveredPresentationEntitiesChange(this.HoveredPresentationEntites);
    }

    /// <summary>
    /// The cursor is notified before the press position is recorded, and that recorded position is
    /// what UpdateDragIFN measures drag distance from.
    /// </summary>
    private void OnCursorDown(MouseButton mouseButton)
    {
      this.CurrentCursor.OnDown(mouseButton);
      this.cursorInfoPerMouseButton[(int) mouseButton].MousePositionOnDown = this.inputService.MousePosition;
      this.cursorInfoPerMouseButton[(int) mouseButton].Down = true;
    }

    /// <summary>
    /// A release counts only when a press on the same button was recorded, so releases after a
    /// suppressed or reset press are ignored. OnClick follows OnUp only when no drag happened. Both
    /// flags are cleared either way.
    /// </summary>
    private void OnCursorUp(MouseButton mouseButton)
    {
      if (this.cursorInfoPerMouseButton[(int) mouseButton].Down)
      {
        this.CurrentCursor.OnUp(mouseButton);
        if (!this.cursorInfoPerMouseButton[(int) mouseButton].HasDrag)
          this.OnCursorClick(mouseButton);
      }
      this.cursorInfoPerMouseButton[(int) mouseButton].HasDrag = false;
      this.cursorInfoPerMouseButton[(int) mouseButton].Down = false;
    }

    private void OnCursorClick(MouseButton mouseButton) => this.CurrentCursor.OnClick(mouseButton);

    /// <summary>
    /// While a button is held, the drag flag latches once the mouse has moved more than 30 from the
    /// press point, and OnDrag is called on every update, before the threshold too. A press at
    /// (100,100) moving to (120,125) is about 32 away, so it becomes a drag.
    /// </summary>
    private void UpdateDragIFN(MouseButton mouseButton)
    {
      if (this.cursorInfoPerMouseButton[(int) mouseButton].Down)
      {
        if (!this.cursorInfoPerMouseButton[(int) mouseButton].HasDrag && (double) Vector3.Distance((Vector3) this.inputService.MousePosition, (Vector3) this.cursorInfoPerMouseButton[(int) mouseButton].MousePositionOnDown) > 30.0)
          this.cursorInfoPerMouseButton[(int) mouseButton].HasDrag = true;
        this.CurrentCursor.OnDrag(mouseButton);
      }
      else
      {
        this.cursorInfoPerMouseButton[(int) mouseButton].HasDrag = false;
        this.cursorInfoPerMouseButton[(int) mouseButton].Down = false;
      }
    }

    /// <summary>
    /// Clears drag flags and press positions but not Down. A button held across a cursor switch
    /// still sends OnUp to the new cursor and, with no drag recorded, a click.
    /// </summary>
    private void ResetCursorInfoPerMouseButton()
    {
      int length = this.cursorInfoPerMouseButton.Length;
      for (int index = 0; index < length; ++index)
      {
        this.cursorInfoPerMouseButton[index].HasDrag = false;
        this.cursorInfoPerMouseButton[index].MousePositionOnDown = Vector2.zero;
      }
    }

    /// <summary>
    /// Cursor types are created through their public parameterless constructor the first time they
    /// are requested and cached by exact type afterwards.
    /// </summary>
    private Cyrotor.Mercury.Presentation.Cursor GetOrCreateCursor(Type cursorType)
    {
      Cyrotor.Mercury.Presentation.Cursor cursor;
      if (this.cursorByType.TryGetValue(cursorType, out cursor))
        return cursor;
      cursor = Activator.CreateInstance(cursorType) as Cyrotor.Mercury.Presentation.Cursor;
      this.cursorByType.Add(cursorType, cursor);
      return cursor;
    }

    /// <summary>
    /// Messages are ignored until the controller has started and while the presentation is not
    /// running or has no visibility controller. Exceptions from cursor code are logged rather than
    /// thrown back to the interaction service. Every path returns the same response.
    /// </summary>
    private InteractionResponse MessageHandler(ref Message message)
    {
      if (this.status != PresentationController.PresentationControllerStatusEnum.Started || !Presentation.IsPresentationRunning || (UnityEngine.Object) Presentation.PresentationVisibilityController == (UnityEngine.Object) null)
        return InteractionResponse.ContinueWithError;
      try
      {
        switch (message.ID)
        {
          // A press is forwarded only when a cursor exists and bit 16 of UInt16_3 is clear, the
          // same bit the update message reads as mouse covered. Presses over covered areas are
          // therefore never recorded as down.
          case 33:
            if (this.CurrentCursor == null || ((int) message.Parameter.UInt16_3 & 16) != 0)
              break;
            this.OnCursorDown((MouseButton) message.Parameter.UInt16_0);
            break;
          // Releases are forwarded whenever a cursor exists; OnCursorUp itself discards those
          // without a recorded press.
          case 34:
            if (this.CurrentCursor == null)
              break;
            this.OnCursorUp((MouseButton) message.Parameter.UInt16_0);
            break;
          // Hover is recomputed only while the mouse is uncovered, so a covered mouse leaves the
          // last hovered list in place. Drag state for all three buttons and the cursor's Update
          // still run every time.
          case 40:
            bool isMouseCovered = ((int) message.Parameter.UInt16_3 & 16) > 0;
            // coveredChange is 1 only on a covered/uncovered transition, so OnMouseCoveredChanged fires once
            // per change and not on every message.
            int coveredChange = this.mouseCovered == isMouseCovered ? 0 : 1;
            this.mouseCovered = isMouseCovered;
            if (!this.mouseCovered)
              this.UpdateCursor(this.inputService.MousePosition);
            if (coveredChange != 0)
            {
              Cyrotor.Mercury.Presentation.Cursor currentCursor = this.CurrentCursor;
              if (currentCursor != null)
                currentCursor.OnMouseCoveredChanged(isMouseCovered);
            }
            this.UpdateDragIFN(MouseButton.Left);
            this.UpdateDragIFN(MouseButton.Right);
            this.UpdateDragIFN(MouseButton.Middle);
            if (this.CurrentCursor == null)
              break;
            this.CurrentCursor.Update();
            break;
        }
      }
      catch (Exception ex)
      {
        Cyrotor.Diagnostics.LogException(ex);
      }
      return InteractionResponse.ContinueWithError;
    }

    /// <summary>
    /// Compares the lists by reference and in order, so the same entities in a different order
    /// count as a change. On a change the lists trade places and the old one is cleared for reuse
    /// as the next buffer. For [A, B] against [B, A], current becomes [B, A] and true is returned.
    /// </summary>
    private bool GetIfSomethingChangeAndSwapList(
      ref List<PresentationEntity> current,
      ref List<PresentationEntity> next)
    {
      int count = current.Count;
      bool hasChanged = false;
      if (current.Count != next.Count)
      {
        hasChanged = true;
      }
      else
      {
        for (int index = 0; index < count; ++index)
        {
          if ((UnityEngine.Object) current[index] != (UnityEngine.Object) next[index])
          {
            hasChanged = true;
            break;
          }
        }
      }
      if (hasChanged)
      {
        List<PresentationEntity> previousList = current;
        current = next;
        next = previousList;
        next.Clear();
      }
      return hasChanged;
    }

        /// <summary>
        /// Pairs a picked entity with its cursor priority for sorting without allocating.
        /// </summary>
        private struct PresentationEntityWithPriority
        {
            public PresentationEntity Entity;
            public int Priority;
            /// <summary>
            /// Created once as a static so sorting does not allocate a new delegate on each pass.
            /// </summary>
            public static AllocFreeSorter.CompareRef<PresentationCursorController.PresentationEntityWithPriority> CompareRefDelegate = new AllocFreeSorter.CompareRef<PresentationCursorController.PresentationEntityWithPriority>(CompareRef);

            public PresentationEntityWithPriority(PresentationEntity entity, int priority)
            {
                Entity = entity;
                Priority = priority;
            }

            /// <summary>
            /// Orders by ascending priority value, returning 0 for equal priorities so their
            /// relative order is left to the sorter.
            /// </summary>
            public static int Compare(
              PresentationCursorController.PresentationEntityWithPriority lhs,
              PresentationCursorController.PresentationEntityWithPriority rhs)
            {
                if (lhs.Priority == rhs.Priority)
                    return 0;
                return lhs.Priority < rhs.Priority ? -1 : 1;
            }

            /// <summary>
            /// By-reference form of the same comparison; this is the one the sort delegate uses.
            /// </summary>
            private static int CompareRef(
              ref PresentationCursorController.PresentationEntityWithPriority lhs,
              ref PresentationCursorController.PresentationEntityWithPriority rhs)
            {
                if (lhs.Priority == rhs.Priority)
                    return 0;
                return lhs.Priority < rhs.Priority ? -1 : 1;
            }
        }

        /// <summary>
        /// Per-button press state: whether the button is down, where it went down, and whether
        /// movement has passed the drag threshold since.
        /// </summary>
        private struct CursorInfo
        {
            public bool HasDrag;
            public MouseButton MouseButton;
            public bool Down;
            public Vector2 MousePositionOnDown;

            public CursorInfo(MouseButton mouseButton)
            {
                HasDrag = false;
                Down = false;
                MouseButton = mouseButton;
                MousePositionOnDown = new Vector2();
            }
        }
  }
}

/*
 * Drives the end-turn button and its ornaments, tooltip, audio and FX from the registered end-turn
 * overrides and the active mandatories. Each Refresh picks the registered override with the lowest
 * Priority value. An active mandatory outranks that override, and with GodMode on the no-override
 * look is applied. A click, the mapped action or keypad Enter goes through TryEndTurn: a current
 * override either blocks the turn or is activated, and only when neither happens is
 * OrderEmpireReady posted. The army-moving routine posts OrderFurtherActions, then polls
 * armyMovingOverride each SpecificUpdate until it has registered and dropped out again, and then
 * tries to end the turn. Event subscriptions are made in OnPresentationStarted and OnBeginShow and
 * undone in OnPresentationShuttingDown and OnBeginHide.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Input;
using static Cyrotor.Framework.Input.ActionMapper;
using Cyrotor.Framework.Localization;
using Cyrotor.Framework.Runtime;
using Cyrotor.Framework.Session;
using Cyrotor.Mercury.Animation;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Audio;
using Cyrotor.Mercury.Data.HelpLayer;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Options;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain.Fx;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.UIFx;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.UI;
using Cyrotor.UI.Animations;
using Cyrotor.UI.Animations.Scene;
using Cyrotor.UI.Audio;
using Cyrotor.UI.Controllers;
using Cyrotor.UI.Events;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Overlays;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Space;
using Cyrotor.UI.Tempos;
using Cyrotor.UI.Text;
using Cyrotor.UI.Windows;
using Cyrotor.Wwise.Audio;
using UnityEngine;

namespace Cyrotor.Mercury.UI {
	using static Cyrotor.Mercury.UI.Utils;
  public class EndTurnWindow : GameWindow, IMandatoriesListener {
    /// <summary>
    /// Priority values for end-turn overrides, in three groups starting at 0, 50 and 100.
    /// FindPrimeOverride keeps the smallest value, so a base-group value such as 0 wins over a
    /// pending-group value such as 50.
    /// </summary>
    public static class OverridePriorities {
      public static readonly int Base = 0;
      public static readonly int ArmyMoving = OverridePriorities.Base;
      public static readonly int ArmyMove = OverridePriorities.Base + 1;
      public static readonly int PendingBase = 50;
      public static readonly int Pending = OverridePriorities.PendingBase;
      public static readonly int PendingBattles = OverridePriorities.PendingBase + 1;
      public static readonly int MandatoriesBase = 100;
    }
    /// <summary>
    /// Limit in seconds for the army-moving routine, checked against
    /// currentArmyMovingRoutineDuration, which sums Time.deltaTime once per SpecificUpdate.
    /// </summary>
    private readonly float maxArmyMovingRoutineDuration = 30.0F;
    /// <summary>
    /// Registered overrides in registration order. RegisterOverride keeps duplicates out, and when
    /// two entries have the same Priority, FindPrimeOverride keeps the earlier one.
    /// </summary>
    private List<IEndTurnOverride> endTurnOverrides = new List<IEndTurnOverride>();
    // — Events ——————————————————————————————————————————————————————————————————
    public event Action<IEndTurnOverride> EndTurnOverrideChanged;

    // — Properties ——————————————————————————————————————————————————————————————
    public static bool IgnoreMandatories { get => GodMode.Enabled; }

    /// <summary>
    /// The override chosen by the last Refresh, or null if none was registered. It stays set while
    /// a mandatory or GodMode hides it from the button.
    /// </summary>
    public IEndTurnOverride CurrentEndTurnOverride { get => this.currentEndTurnOverride; }

    // — Fields ——————————————————————————————————————————————————————————————————
    private IEndTurnOverride currentEndTurnOverride;
    /// <summary>
    /// Set by InitiateArmyMovingRoutine and cleared on cancel or completion. While it is set,
    /// TryEndTurn refuses to end the turn.
    /// </summary>
    private bool isArmyMovingRoutineInitiated;
    /// <summary>
    /// True once the timer has been reset and the routine is waiting for armyMovingOverride to
    /// register.
    /// </summary>
    private bool isArmyMovingRoutineStarted;
    /// <summary>
    /// True once armyMovingOverride has registered. The routine finishes when the registration
    /// later fails.
    /// </summary>
    private bool isArmyMovingRoutineInProgress;
    private float currentArmyMovingRoutineDuration;

    [SerializeField]
    private UIButton endTurnButton;
    [SerializeField]
    private UIMaterialModifier endTurnButtonMaterialModifier;

    // Ornaments panel
    [Header("Ornaments")]
    [SerializeField]
    private EndTurnOrnements cannotEndTurnOrnamentPanel;
    [SerializeField]
    private EndTurnOrnements canEndTurnOrnamentPanel;

    // Tooltip
    [SerializeField]
    private UIControl endTurnTooltipArea;
    [SerializeField]
    private UIPanel endTurnTooltipPanel;
    [SerializeField]
    private UILabel endTurnTooltipLabel;
    [SerializeField]
    private UILabel endTurnTooltipShortcutLabel;

    // Turn Count and Credits
    [SerializeField]
    private UILabel turnCountLabel;

    // Icons
    [Header("Icon")]
    [SerializeField]
    private UIImage cannotEndTurnMandatoryIcon;
    [SerializeField]
    private UIShowable cannotEndTurnMandatoryIconPanel;
    [SerializeField]
    private UIShowable canEndTurnTextPanel;
    [SerializeField]
    private UILabel endTurnTextLabel;

    [SerializeField]
    private UIShowable canEndTurnCallToActionShowable;
    [SerializeField]
    private UIImage nextFactionConfirmedOrnament;
    [SerializeField]
    private UIImage endGameOrnament;

    /// <summary>
    /// Profile read from the button in Load. ApplyNoOverride and ApplyMandatoryOverride put it back
    /// after an override has set its own profile.
    /// </summary>
    private AudioProfile initialEndTurnButtonAudioProfile;

    [SerializeField]
    private EndTurnWindow_SyncLight syncLight;

    [SerializeField]
    private EndTurnWindow_PlayerStatus playerStatus;

    [SerializeField]
    private EndTurnWindow_Timers timers;

    [SerializeField]
    private UIAnimatorComponent pendingBlinkAnimation;

    [SerializeField]
    private UIFxRenderer readyForEndTurnFX;
    [SerializeField]
    private UIFxRenderer nextFactionConfirmedFx;
    [SerializeField]
    private UIFxRenderer endGameFx;

    private FxComponentFIMS fimsComponent;

    // Audio
    [SerializeField]
    AudioEventHandleReference endTurnComputeEndClickAudioHandle;

    // Overrides
    [Header("Overrides")]
    [SerializeField]
    private PendingEndTurnOverride pendingOverride = new PendingEndTurnOverride();

    [SerializeField]
    private PendingBattlesEndTurnOverride pendingBattlesOverride = new PendingBattlesEndTurnOverride();

    [SerializeField]
    private ArmyMovingEndTurnOverride armyMovingOverride = new ArmyMovingEndTurnOverride();

    // Inputs.
    private ActionSubscriptionID mandatoryOrEndTurnActionId = ActionSubscriptionID.Zero;


    /// <summary>
    /// True only when a mandatory is active and GodMode is off. It is recomputed in each Refresh,
    /// and while it is set the mapped action opens the center mandatory instead of ending the turn.
    /// </summary>
    private bool isLockedByMandatories = false;

    /// <summary>
    /// Bound in PostLoad and cleared in PreUnload. While it is null, the tagger treats the session
    /// as not single-player.
    /// </summary>
    private ISessionService sessionService;

    /// <summary>
    /// True when the last Refresh applied the mandatory look or an override. EndTurnWindow_Tagger
    /// reads it.
    /// </summary>
    private bool anyOverride = false;

    /// <summary>
    /// Counts the registered overrides whose Interactable is true, whether or not they are the
    /// current one.
    /// </summary>
    public int NumberOfInteractableEndTurnOverrides() {
      int count = 0;
      for (int i = 0, length = this.endTurnOverrides.Count; i < length; ++i) {
        if (this.endTurnOverrides[i].Interactable) {
          count++;
        }
      }
      return count;
    }

    /// <summary>
    /// Ignores an override that is already in the list, so nothing is refreshed twice and no
    /// keyboard effect is set twice. A pending override also switches the LogitechGSDK keyboard to
    /// its end-turn effect.
    /// </summary>
    public void RegisterOverride(IEndTurnOverride endTurnOverride) {
      if (this.endTurnOverrides.Contains(endTurnOverride)) { return; }

      this.endTurnOverrides.Add(endTurnOverride);
      this.Dirtyfy();

      if (endTurnOverride is PendingEndTurnOverride) {
        LogitechGSDK.Set(LogitechGSDK.KeyboardEffect.ENDTURN);
      }
    }

    /// <summary>
    /// Only a removal that actually happens calls Dirtyfy and can switch the keyboard back to the
    /// flash effect. Removing an override that is not registered does nothing.
    /// </summary>
    public void UnregisterOverride(IEndTurnOverride overrideProvider) {
      if (this.endTurnOverrides.Remove(overrideProvider)) {
        this.Dirtyfy();

        if (overrideProvider is PendingEndTurnOverride) {
          LogitechGSDK.Set(LogitechGSDK.KeyboardEffect.FLASH);
        }
      }
    }

    /// <summary>
    /// The initiated flag is set before the order is posted, so TryEndTurn is blocked for the whole
    /// routine. A cancelled order or an exception resets the flags and drops armyMovingOverride.
    /// </summary>
    public void InitiateArmyMovingRoutine() {
      this.isArmyMovingRoutineInitiated = true;
      this.StartArmyMovingRoutine();
      SandboxManager
        .PostAndTrackOrder(new OrderFurtherActions())
        .UponCancel(CancelArmyMovingRoutine)
        .UponException(CancelArmyMovingRoutine);
    }

    /// <summary>
    /// Returns true when the current override takes the end-turn action, either by being
    /// non-interactable, which blocks the turn, or by being activated. It returns false when there
    /// is no override, or when the override is Ignorable and GodMode is on; in those cases the
    /// caller may post OrderEmpireReady itself.
    /// </summary>
    private bool TryEndTurnOverride() {
      if (currentEndTurnOverride != null) {
        if (!currentEndTurnOverride.Interactable) {
          return true;
        }

        if (!(currentEndTurnOverride.Ignorable && IgnoreMandatories)) {
          // End turn with override
          currentEndTurnOverride.Activate();
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Resets the elapsed time so each routine gets the full maxArmyMovingRoutineDuration.
    /// </summary>
    private void StartArmyMovingRoutine() {
      this.isArmyMovingRoutineStarted = true;
      this.currentArmyMovingRoutineDuration = 0.0F;
    }

    /// <summary>
    /// Parameterless form passed to UponCancel and used by the timeout and shutdown paths. It
    /// shares the reset with the exception form.
    /// </summary>
    private void CancelArmyMovingRoutine() {
      CancelArmyMovingRoutine(null);
    }

    /// <summary>
    /// Clears all three flags and removes armyMovingOverride, then logs the exception if one came
    /// from the tracked order.
    /// </summary>
    private void CancelArmyMovingRoutine(Exception e) {
      this.isArmyMovingRoutineInitiated = false;
      this.isArmyMovingRoutineStarted = false;
      this.isArmyMovingRoutineInProgress = false;
      this.armyMovingOverride.Unregister(this);

      if (e != null) {
        Diagnostics.LogException(e);
      }
    }

    /// <summary>
    /// Runs each frame from SpecificUpdate, but does nothing unless the routine has started. For
    /// example, with a 0.016 s frame the timer passes 30 s after about 1876 frames, and the routine
    /// is then cancelled.
    /// </summary>
    private void RunArmyMovingRoutine() {
      if (!this.isArmyMovingRoutineStarted && !this.isArmyMovingRoutineInProgress) {
        return;
      }

      this.currentArmyMovingRoutineDuration += UnityEngine.Time.deltaTime;
      if (this.currentArmyMovingRoutineDuration > maxArmyMovingRoutineDuration) {
        Diagnostics.LogError("ArmyMoving was activated for too long (Limit={0} s.). Someting went wrong...", this.currentArmyMovingRoutineDuration);
        CancelArmyMovingRoutine();
        return;
      }

      // First phase: poll UpdateRegistration until it succeeds. Second phase: once it stops
      // succeeding, the move is treated as over.
      if (!this.isArmyMovingRoutineInProgress) {
        // Let's wait until the game register an override.
        var registerSuccess = this.armyMovingOverride.UpdateRegistration(this);
        if (registerSuccess) {
          this.isArmyMovingRoutineInProgress = true;
        }
      } else if (!this.armyMovingOverride.UpdateRegistration(this)) {
        // It looks like the registration has been removed; let's check that there's no other mandatory and end turn.
        this.armyMovingOverride.Unregister(this);
        // The flags are cleared before TryEndTurn, because TryEndTurn returns false while
        // isArmyMovingRoutineInitiated is set.
        this.isArmyMovingRoutineInitiated = false;
        this.isArmyMovingRoutineStarted = false;
        this.isArmyMovingRoutineInProgress = false;

        // The turn is only passed automatically when no other registered override remains.
        // RefreshNow runs first because TryEndTurn reads currentEndTurnOverride, which Refresh
        // recomputes.
        if (this.FindPrimeOverride() == null) {
          // No other override; we can try to end turn.
          this.RefreshNow();
          if (!this.TryEndTurn()) {
            Diagnostics.LogError("Turn could not be passed once MoveArmy command executed.");
          }
        }
      }
    }

    /// <summary>
    /// Returns the non-null entry with the smallest Priority, or null for an empty list. Ties keep
    /// the first one found.
    /// </summary>
    private IEndTurnOverride FindPrimeOverride() {
      IEndTurnOverride primeOverride = null;

      for (int i = 0; i < endTurnOverrides.Count; i++) {
        var endTurnOverride = endTurnOverrides[i];
        if (endTurnOverride == null) {
          continue;
        }

        // No prime override or the new one has a higher priority
        if (primeOverride == null || primeOverride.Priority > endTurnOverride.Priority) {
          primeOverride = endTurnOverride;
        }
      }

      return primeOverride;
    }

    // — UIPresentableScreen —————————————————————————————————————————————————————
    public override IEnumerator OnPresentationStarted() {
      // The base presentation start has to finish before the snapshots and controllers are
      // subscribed to.
      yield return base.OnPresentationStarted();

      this.playerStatus.OnPresentationStarted();

      // Each subscription here has a matching removal in OnPresentationShuttingDown, and the two
      // lists must be kept in step.
      Snapshots.GameSnapshot.PresentationDataChanged += this.GameSnapshot_PresentationDataChanged;
      Snapshots.SandboxSnapshot.PresentationDataChanged += this.SandboxSnapshot_PresentationDataChanged;
      Snapshots.TurnTimerControllerSnapshot.PresentationDataChanged += this.Dirtyfy;

      Presentation.Presentation.PresentationBattleReportController.BattleActionExecuted += this.PresentationBattleReportController_BattleReportActionExecuted;
      Presentation.Presentation.PresentationBattleReportController.BattlesCollectionChanged += this.PresentationBattleReportController_BattleReportsCollectionChanged;
      Presentation.Presentation.PresentationUIController.UILockedByEndTurnChange += this.PresentationUIController_UILockedByEndTurnChange;
      GodMode.Toggled += GodMode_Toggled;

      // Lets both pending overrides look at the current game and battle state once before the
      // first Refresh, since no change events have fired yet.
      this.pendingOverride.OnGameSnapshotChanged(this);
      this.pendingBattlesOverride.OnPresentationBattleRepostControllerChanged(this);

      // Clears state left from a previous presentation, so the first Refresh sees a changed lock
      // and override and runs UpdateFX.
      this.isLockedByMandatories = false;

      this.currentEndTurnOverride = null;

      this.syncLight.UpdateVisibility(EndTurnWindow_SyncLight.ShouldBeShown());

      this.Dirtyfy();
    }

    public override void OnPresentationShuttingDown() {
      this.syncLight.Hide(true);
      this.playerStatus.OnPresentationShuttingDown();

      // The routine is cancelled only if it was initiated, but armyMovingOverride is unregistered
      // either way so no override of this window outlives the presentation.
      this.currentEndTurnOverride = null;
      if (this.isArmyMovingRoutineInitiated) {
        CancelArmyMovingRoutine();
      }
      this.armyMovingOverride.Unregister(this);

      this.pendingBattlesOverride.Unregister(this);
      this.pendingOverride.Unregister(this);

      GodMode.Toggled -= GodMode_Toggled;

      Snapshots.GameSnapshot.PresentationDataChanged -= this.GameSnapshot_PresentationDataChanged;
      Snapshots.SandboxSnapshot.PresentationDataChanged -= this.SandboxSnapshot_PresentationDataChanged;
      Snapshots.TurnTimerControllerSnapshot.PresentationDataChanged -= this.Dirtyfy;

      Presentation.Presentation.PresentationBattleReportController.BattleActionExecuted -= this.PresentationBattleReportController_BattleReportActionExecuted;
      Presentation.Presentation.PresentationBattleReportController.BattlesCollectionChanged -= this.PresentationBattleReportController_BattleReportsCollectionChanged;
      Presentation.Presentation.PresentationUIController.UILockedByEndTurnChange -= this.PresentationUIController_UILockedByEndTurnChange;

      base.OnPresentationShuttingDown();
    }

    public override void OnUILockedByEndTurnChange(bool isUILockedByEndTurn) {
      base.OnUILockedByEndTurnChange(isUILockedByEndTurn);
      this.Dirtyfy();
    }

    // — UIBehaviour ———————————————————————————————————————————————————————————

    public override bool CatchInputEvent(ref InputEvent inputEvent) {
      // Keypad Enter ends the turn directly. The event counts as handled even when TryEndTurn
      // refuses.
      if (inputEvent.Type == EventTypes.KeyDown && inputEvent.Key == KeyCode.KeypadEnter) {
        this.TryEndTurn();
        return true;
      }
      return base.CatchInputEvent(ref inputEvent);
    }

    // — IMandatoriesListener ———————————————————————————————————————————————————

    void IMandatoriesListener.Refresh(ReadOnlyCollection<Mandatory> allMandatories) {
      this.Dirtyfy();
    }

    void IMandatoriesListener.Clear() {
      this.Dirtyfy();
    }

    // — UIBehaviour Load/Unload ————————————————————————————————————————————————
    protected override void Load() {
      // The button and tooltip area are loaded before their events are hooked and before the
      // button's audio profile is read.
      this.endTurnButton.LoadIfNecessary();
      this.endTurnTooltipArea.LoadIfNecessary();

      base.Load();

      this.endTurnButton.LeftClick += this.EndTurnButton_LeftClick;
      this.endTurnTooltipArea.MouseEnter += this.EndTurnButton_MouseEnter;
      this.endTurnTooltipArea.MouseLeave += this.EndTurnButton_MouseLeave;

      // Saved so the no-override and mandatory looks can restore the button's default audio.
      this.initialEndTurnButtonAudioProfile = this.endTurnButton.AudioController.Profile;

      this.armyMovingOverride.Load();
      this.pendingOverride.Load();
      this.pendingBattlesOverride.Load();
    }

    protected override void Unload() {
      this.armyMovingOverride.Unload();
      this.pendingOverride.Unload();
      this.pendingBattlesOverride.Unload();

      this.initialEndTurnButtonAudioProfile = null;

      this.endTurnButton.LeftClick -= this.EndTurnButton_LeftClick;
      this.endTurnTooltipArea.MouseEnter -= this.EndTurnButton_MouseEnter;
      this.endTurnTooltipArea.MouseLeave -= this.EndTurnButton_MouseLeave;

      base.Unload();
    }

    /// <summary>
    /// Waits until ISessionService is bound before storing it. The tagger tolerates a null service
    /// until then.
    /// </summary>
    protected override IEnumerator PostLoad() {
      yield return base.PostLoad();
      // Service binding occurs during InGameState, but unbinds once all sub-threads finish, therefore are unavailable during ResultState.
      yield return Services.DoWaitForBindService<ISessionService>(service => this.sessionService = service);
    }

    protected override void PreUnload() {
      this.sessionService = null;
      base.PreUnload();
    }

    // — GameWindow ————————————————————————————————————————————————————————————
    protected override void OnBeginShow(bool instant) {
      // The action subscription is made on every show and removed in OnBeginHide, so it is never
      // held while the window is hidden.
      base.OnBeginShow(instant);

      // Register to inputs
      var inputService = Services.GetService<IActionMappingService>();
      this.mandatoryOrEndTurnActionId = inputService.Subscribe(MandatoryOrEndTurnAction, Data.InputAction.MandatoryOrEndTurn.ToActionName(), ActionState.Pressed);

      if (this.playerStatus.ShouldBeShown()) {
        this.playerStatus.Show(instant);
      }
    }

    protected override void OnBeginHide(bool instant) {
      // Unsubscribe input
      this.mandatoryOrEndTurnActionId.Unsubscribe();

      playerStatus.Hide(instant);

      base.OnBeginHide(instant);
    }

    protected override void SpecificUpdate() {
      base.SpecificUpdate();

      // Update ArmyMove routine
      this.RunArmyMovingRoutine();
    }

    /// <summary>
    /// Rebuilds all visible state. An active mandatory takes precedence over the chosen override,
    /// the override over the plain look, and GodMode forces the plain look even while overrides or
    /// mandatories exist.
    /// </summary>
    protected override void Refresh() {
      base.Refresh();

      var playerStatusShouldBeShown = this.playerStatus.ShouldBeShown();
      if (playerStatusShouldBeShown) {
        this.playerStatus.Refresh();
      }

      this.playerStatus.UpdateVisibility(playerStatusShouldBeShown);

      this.timers.RefreshVisibility();

      this.turnCountLabel.Text = TextUtils.Localize("%EndTurnWindowTurnNumberFormat", Snapshots.GameSnapshot.PresentationData.CurrentTurn.ToString());

      ref EmpireInfo currentEmpireInfo = ref GameUtils.GetCurrentEmpireInfo();

      bool shouldRefreshFX = false;

      // End Game
      var isEndGameState = Snapshots.EndGameSnapshot.PresentationData.EndGameStatus == EndGameStatus.EndGame;

      // Each visibility change is compared with the old value before it is written, so UpdateFX
      // also runs when only the end-game or next-faction ornament has changed.
      shouldRefreshFX |= this.endGameOrnament.UITransform.VisibleSelf != isEndGameState;

      this.endGameOrnament.UITransform.VisibleSelf = isEndGameState;
      this.endTurnTextLabel.Text = isEndGameState ? "%EndTurnWindowEndGameTitle" : "%EndTurnWindowEndTurnTitle";

      // Network
      var isNextFactionConfirmed = !isEndGameState && currentEmpireInfo.IsNextFactionConfirmed;

      shouldRefreshFX |= this.nextFactionConfirmedOrnament.UITransform.VisibleSelf != isNextFactionConfirmed;

      this.nextFactionConfirmedOrnament.UITransform.VisibleSelf = isNextFactionConfirmed;

      // The previous override is kept so that both the change event and the FX update fire only
      // when the chosen override reference changes.
      var lastOverride = this.currentEndTurnOverride;

      this.currentEndTurnOverride = this.FindPrimeOverride();
      this.anyOverride = false;

      // The override is stored even when the mandatory branch or GodMode hides it, so TryEndTurn
      // can still act on it.
      if (!IgnoreMandatories) {
        if (WindowsUtils.MandatoriesController.AnyActiveMandatory()) {
          this.ApplyMandatoryOverride();
          this.anyOverride = true;
        } else if (this.currentEndTurnOverride != null) {
          this.ApplyCurrentOverride();
          this.anyOverride = true;
        } else {
          this.ApplyNoOverride();
        }
      } else {
        this.ApplyNoOverride();
      }

      var lastMandatoryStatus = this.isLockedByMandatories;
      this.isLockedByMandatories = WindowsUtils.MandatoriesController.AnyActiveMandatory() && !IgnoreMandatories;

      // Listeners get the new override, which may be null.
      if (lastOverride != this.currentEndTurnOverride) {
        this.EndTurnOverrideChanged?.Invoke(this.currentEndTurnOverride);
      }

      // UpdateFX runs only when the lock, the override or an ornament has changed, so FX are not
      // restarted on every refresh.
      if (lastMandatoryStatus != this.isLockedByMandatories || lastOverride != this.currentEndTurnOverride || shouldRefreshFX) {
        this.UpdateFX();
      }

      // AdditionalTagAcc is a shared buffer, so it is cleared first. The button style then gets
      // the Mandatory tag only while the lock is on.
      DataUtils.AdditionalTagAcc.Clear();
      endTurnButtonMaterialModifier.StyleController.ClearAdditionalTags();
      if (this.isLockedByMandatories) {
        DataUtils.AdditionalTagAcc.Add(new StaticString("Mandatory"));
      }
      endTurnButtonMaterialModifier.StyleController.SetAdditionalTags(ref DataUtils.AdditionalTagAcc);

      this.RefreshStampTags();
    }

    private void RefreshStampTags() {
      StampUtils.RefreshTagsIfLoaded(ref this.Stamp, EndTurnWindow_Tagger);
    }

    /// <summary>
    /// Plain look. The button is interactive exactly when the local empire can end its turn, and
    /// the interactivity is mirrored as the tutorial Enabled tag on the button stamp.
    /// </summary>
    private void ApplyNoOverride(bool instant = false) {
      this.endTurnButton.UITransform.InteractiveSelf = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.CanEndTurn;

      // Quickest overlay
      if (this.endTurnButton.Stamp.IsLoaded) {
        this.endTurnButton.Stamp.ClearTags();
        if (this.endTurnButton.UITransform.InteractiveSelf) {
          this.endTurnButton.Stamp.AddTag(TutorialTags.EnabledTag);
        }
      }

      this.cannotEndTurnMandatoryIconPanel.Hide(true);
      this.cannotEndTurnOrnamentPanel.Hide(instant);
      this.canEndTurnTextPanel.Show(instant);
      this.canEndTurnOrnamentPanel.Show(instant);
      this.canEndTurnCallToActionShowable.Show(instant);

      var endGameSnapshot = Snapshots.EndGameSnapshot.PresentationData;

      // Tooltip
      if (endGameSnapshot.EndGameStatus == EndGameStatus.Gameplay || endGameSnapshot.IsInPostEndGame) {
        this.SetTooltip("%EndTurnWindowDescription");
      } else {
        this.SetTooltip("%EndTurnWindowEndGameTitle");
      }

      // Audio
      this.endTurnButton.SetAudioProfile(this.initialEndTurnButtonAudioProfile);

      // FTUE Update
      Presentation.Presentation.PresentationTutorialController.ForceRefreshTutorialWindow();
    }

    /// <summary>
    /// Refresh only calls this while IgnoreMandatories, that is GodMode.Enabled, is false, so the
    /// button ends up non-interactive here.
    /// </summary>
    private void ApplyMandatoryOverride(bool instant = false) {
      this.endTurnButton.UITransform.InteractiveSelf = GodMode.Enabled;

      // Quickest overlay
      if (this.endTurnButton.Stamp.IsLoaded) {
        this.endTurnButton.Stamp.ClearTags();
        if (this.endTurnButton.UITransform.InteractiveSelf) {
          this.endTurnButton.Stamp.AddTag(TutorialTags.EnabledTag);
        }
      }

      this.cannotEndTurnMandatoryIconPanel.Hide(true);
      this.cannotEndTurnOrnamentPanel.Show(instant);
      this.canEndTurnTextPanel.Show(instant);
      this.canEndTurnOrnamentPanel.Hide(instant);
      this.canEndTurnCallToActionShowable.Hide(instant);

      // An empty tooltip also keeps EndTurnButton_MouseEnter from opening the tooltip panel.
      this.SetTooltip(String.Empty);

      // Audio
      this.endTurnButton.SetAudioProfile(this.initialEndTurnButtonAudioProfile);
    }

    /// <summary>
    /// Only called while currentEndTurnOverride is non-null. The button, icon, tooltip and audio
    /// all come from that override.
    /// </summary>
    private void ApplyCurrentOverride(bool instant = false) {
      this.endTurnButton.UITransform.InteractiveSelf = this.currentEndTurnOverride.Interactable;

      // Quickest overlay
      if (this.endTurnButton.Stamp.IsLoaded) {
        this.endTurnButton.Stamp.ClearTags();
        if (this.endTurnButton.UITransform.InteractiveSelf) {
          this.endTurnButton.Stamp.AddTag(TutorialTags.EnabledTag);
        }
      }

      this.canEndTurnTextPanel.Hide(true);
      this.canEndTurnOrnamentPanel.Hide(instant);
      this.canEndTurnCallToActionShowable.Hide(instant);
      // When the icon changes, the panel is hidden instantly before the texture is swapped, so the
      // new icon comes in through the Show that follows rather than popping in.
      if (this.cannotEndTurnMandatoryIcon.TextureRef != this.currentEndTurnOverride.Icon) {
        this.cannotEndTurnMandatoryIconPanel.Hide(true);
        this.cannotEndTurnMandatoryIcon.Texture = this.currentEndTurnOverride.Icon;
      }

      this.cannotEndTurnMandatoryIconPanel.Show(instant);
      this.cannotEndTurnOrnamentPanel.Show(instant);

      this.SetTooltip(this.currentEndTurnOverride.Tooltip);

      // Audio
      this.endTurnButton.SetAudioProfile(this.currentEndTurnOverride.AudioProfile);

      // The blink plays only for this window's own three overrides. It is not restarted while
      // already running, so repeated refreshes do not reset it. Any other override stops it at its
      // end frame.
      if (this.currentEndTurnOverride == this.pendingBattlesOverride
          || this.currentEndTurnOverride == this.pendingOverride
          || this.currentEndTurnOverride == this.armyMovingOverride) {
        if (!this.pendingBlinkAnimation.InProgress) {
          this.pendingBlinkAnimation.ResetToBeginning(true);
          this.pendingBlinkAnimation.Play();
        }
      } else {
        this.pendingBlinkAnimation.Pause();
        this.pendingBlinkAnimation.ResetToEnd(true);
      }

      // Activate runs on every Refresh in which this override is current and AutoActivate is true.
      if (this.currentEndTurnOverride.AutoActivate) {
        this.currentEndTurnOverride.Activate();
      }
    }

    /// <summary>
    /// Keeps at most one of the three FX running. Any override or active mandatory stops all of
    /// them; otherwise end game comes first, then next faction confirmed, then ready to end turn.
    /// </summary>
    private void UpdateFX() {
      if (currentEndTurnOverride != null || WindowsUtils.MandatoriesController.AnyActiveMandatory()) {
        // Stop FXs if there is any Override
        this.nextFactionConfirmedFx.StopUIFx();
        this.readyForEndTurnFX.StopUIFx();
        this.endGameFx.StopUIFx();
      } else {
        if (this.endGameOrnament.UITransform.VisibleSelf) {
          this.readyForEndTurnFX.StopUIFx();
          this.nextFactionConfirmedFx.StopUIFx();
          this.endGameFx.StartUIFx();
        } else if (this.nextFactionConfirmedOrnament.UITransform.VisibleSelf) {
          this.readyForEndTurnFX.StopUIFx();
          this.nextFactionConfirmedFx.StartUIFx();
          this.endGameFx.StopUIFx();
        } else {
          this.nextFactionConfirmedFx.StopUIFx();
          this.readyForEndTurnFX.StartUIFx();
          this.endGameFx.StopUIFx();
        }
      }
    }

    /// <summary>
    /// Nothing happens when the text is unchanged. A tooltip that is already open is hidden
    /// instantly, retexted and shown again, and it stays closed if the new text is empty.
    /// </summary>
    private void SetTooltip(string message) {
      if (this.endTurnTooltipLabel.Text == message) {
        return;
      }

      bool shouldShowTooltipPanel = this.endTurnTooltipPanel.Shown;
      if (shouldShowTooltipPanel) {
        this.endTurnTooltipPanel.Hide(true);
      }

      this.endTurnTooltipLabel.Text = message;
      // The shortcut line is hidden on every text change.
      this.endTurnTooltipShortcutLabel.UITransform.VisibleSelf = false;

      if (shouldShowTooltipPanel && !String.IsNullOrEmpty(message)) {
        this.endTurnTooltipPanel.Show(false);
      }
    }

    /// <summary>
    /// Backs out of district, ruin-cleanup, empire-wide construction and terraformation placement
    /// cursors, so ending the turn does not leave one of them active.
    /// </summary>
    private void LeaveCursorIfNecessary() {
      var cursor = Presentation.Presentation.PresentationCursorController.CurrentCursor;
      if (cursor is DistrictPlacementCursor
          || cursor is CleanRuinPlacementCursor
          || cursor is EmpireWideConstructionPlacementCursor
          || cursor is TerraformationPlacementCursor) {
        cursor.Back();
      }
    }

    /// <summary>
    /// Returns true only when OrderEmpireReady was posted. It returns false while the army routine
    /// is initiated, when an override blocked or took the action, or when the empire cannot end its
    /// turn.
    /// </summary>
    private bool TryEndTurn() {
      if (this.isArmyMovingRoutineInitiated) { return false; }

      if (!this.TryEndTurnOverride() && Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.CanEndTurn) {
        LeaveCursorIfNecessary();

        SandboxManager.PostOrder(new OrderEmpireReady());
        this.Dirtyfy();
        return true;
      }
      return false;
    }

    /// <summary>
    /// The tutorial is told about the interaction whichever branch runs. While mandatories lock the
    /// turn, the action goes to the banner's center mandatory.
    /// </summary>
    private void MandatoryOrEndTurnAction(ActionDefinition actionDefinition, ActionState actionState) {
      Presentation.Presentation.PresentationTutorialController.OnUIComponentInteraction(ref this.endTurnButton.Stamp);

      if (this.isLockedByMandatories) {
        WindowsUtils.GetWindow<MandatoryBanner>().ActivateCenterMandatory();
      } else {
        this.TryEndTurn();
      }
    }

    private void GameSnapshot_PresentationDataChanged() {
      // Both pending overrides are updated before Dirtyfy, so any change they make to the override
      // list is seen by the refresh that follows.
      this.pendingOverride.OnGameSnapshotChanged(this);
      this.pendingBattlesOverride.OnGameSnapshotChanged(this);

      this.Dirtyfy();
    }

    /// <summary>
    /// Only the player status depends on sandbox data, so it is refreshed here directly, in the
    /// same way as in Refresh, without calling Dirtyfy.
    /// </summary>
    private void SandboxSnapshot_PresentationDataChanged() {
      var playerStatusShouldBeShown = this.playerStatus.ShouldBeShown();
      if (playerStatusShouldBeShown) {
        this.playerStatus.Refresh();
      }

      this.playerStatus.UpdateVisibility(playerStatusShouldBeShown);
    }

    /// <summary>
    /// A battle action and a change to the battle list both update the pending-battles override,
    /// then call Dirtyfy.
    /// </summary>
    private void PresentationBattleReportController_BattleReportActionExecuted(PresentationBattle presentationBattle) {
      this.pendingBattlesOverride.OnPresentationBattleRepostControllerChanged(this);
      this.Dirtyfy();
    }

    private void PresentationBattleReportController_BattleReportsCollectionChanged() {
      this.pendingBattlesOverride.OnPresentationBattleRepostControllerChanged(this);
      this.Dirtyfy();
    }

    // — Control events —————————————————————————————————————————————————————————
    private void EndTurnButton_LeftClick(IUIButton button) {
      // With GodMode on, the click skips overrides and mandatories. It drops the army-moving state
      // first, so the initiated flag cannot block later turns, and then posts OrderEmpireReady if
      // the empire can end its turn.
      if (IgnoreMandatories) {
        this.armyMovingOverride.Unregister(this);

        if (this.isArmyMovingRoutineInitiated) {
          CancelArmyMovingRoutine();
        }

        if (Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.CanEndTurn) {
          LeaveCursorIfNecessary();

          SandboxManager.PostOrder(new OrderEmpireReady());
          this.Dirtyfy();
        }
      } else {
        Presentation.Presentation.PresentationTutorialController.OnUIComponentInteraction(ref this.endTurnButton.Stamp);
        TryEndTurn();
      }
    }

    /// <summary>
    /// The tooltip opens only when there is text. ApplyMandatoryOverride sets it to empty, so no
    /// panel appears while mandatories lock the turn.
    /// </summary>
    private void EndTurnButton_MouseEnter(IUIControl control, Vector2 mousePosition) {
      if (!String.IsNullOrEmpty(this.endTurnTooltipLabel.Text)) {
        this.endTurnTooltipPanel.Show(false);
      }
    }

    private void EndTurnButton_MouseLeave(IUIControl control, Vector2 mousePosition) {
      this.endTurnTooltipPanel.Hide(false);
    }

    private void GodMode_Toggled(bool toggled) {
      this.Dirtyfy();
    }

    /// <summary>
    /// Adds the tutorial Enabled tag only when the last Refresh applied no override or lock and no
    /// mandatory is active; otherwise it adds the help-layer Blocker tag.
    /// </summary>
    private void EndTurnWindow_Tagger(ref UIStamp stamp) {
      int mandatories = WindowsUtils.MandatoriesController.ComputeNumberOfActiveMandatories();

      if (!this.anyOverride && !this.isLockedByMandatories && mandatories == 0) {
        stamp.AddTag(TutorialTags.EnabledTag);
      } else {
        stamp.AddTag(HelpLayerTags.BlockerTag);
      }

      // A null service or session also compares unequal to SinglePlayer, so the Multi tag is added
      // before PostLoad and after PreUnload.
      if (this.sessionService?.Session?.SessionMode != SessionMode.SinglePlayer) {
        stamp.AddTag(HelpLayerTags.MultiTag);
      }
    }

    private void PresentationUIController_UILockedByEndTurnChange(bool isUILockedByEndTurn) {
      // The end-turn audio event plays only when the UI lock is released, not when it is applied.
      if (!isUILockedByEndTurn) {
        // Play Audio if updated.
        UIServiceAccessManager.AudioService.Post2DEvent(this.endTurnComputeEndClickAudioHandle.Value);
      }
    }
  }
}

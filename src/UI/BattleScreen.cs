/*
 * Runs the battle window: it takes the current BattleReportCursor from the presentation cursor
 * controller, resolves the PresentationBattle it points at, and feeds that battle to the status,
 * actions, siege and attack-preview subpanels and to the BattleArmyScreen. Cursor and battle
 * events are hooked through property setters that detach from the old object before attaching to
 * the new one, while snapshot, god-mode and choreography events are hooked in
 * OnPresentationStarted and released in OnPresentationShuttingDown. Damage previews arrive from
 * the unit cursor and are cached here. FillPreviewResultFor and SpecificUpdate read that cache,
 * and it is dropped when the cursor moves or the selected unit's order ends. Most reactions only
 * mark the window dirty, and the real redraw happens in Refresh.
 */
using System;
using System.Collections;
using Cyrotor;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Animation;
using Cyrotor.Mercury.Data.HelpLayer;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.UI;
using Cyrotor.UI.Runtime;
using Cyrotor.UI.Views.Metagame.Lobby;
using Cyrotor.UI.Views.Metagame.Lobby.MapCustomization;
using Cyrotor.UI.Windows;
using Cyrotor.UI.Windows.Views;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Cyrotor.Mercury.UI
{
	using Presentation = Cyrotor.Mercury.Presentation.Presentation;
	public class BattleScreen : GameWindow, IBattleScreen
	{
		/// <summary>
		/// Empire whose turn was last announced by RefreshUserInstructions, or -1 for none.
		/// OnEndHide resets it to -1 so the next show announces the turn again.
		/// </summary>
		private int empirePlayingIndex = -1;

		/// <summary>
		/// Backing field for SelectedBattleContenderIndex, an index into the battle's Contenders.
		/// It stays -1 until a cursor supplies a contender.
		/// </summary>
		private int presentationBattleContenderIndex = -1;

		[SerializeField]
		private BattleScreen_BattleStatus battleStatus;

		[SerializeField]
		private BattleScreen_BattleActions battleActions;

		[SerializeField]
		private BattleScreen_SiegePanel siegePanel;

		[SerializeField]
		private BattleScreen_AttackPreviewPanel attackPreview;

		/// <summary>
		/// The three cursor fields can all hold the same object, because BindCursor casts one
		/// BattleReportCursor to the derived kinds. A field is null when the cursor is not of that
		/// kind.
		/// </summary>
		private BattleReportCursor battleReportCursor;

		private BattleReportParticipantCursor battleReportParticipantCursor;

		private BattleUnitCursor battleUnitCursor;

		private PresentationBattle presentationBattle;

		/// <summary>
		/// Number of valid entries at the front of damageResults. Every reader stops at this count,
		/// so setting it to 0 hides old entries without clearing the array.
		/// </summary>
		private int damageResultCount;

		private DamageResult[] damageResults;

		/// <summary>
		/// Combat strengths from the last preview. Load allocates their breakdown objects once,
		/// RefreshAttackPreview copies into them and ClearAttackPreview empties them.
		/// </summary>
		private ForecastCombatStrength lastAttackerCombatStrength;

		private ForecastCombatStrength lastTargetUnitCombatStrength;

		private ForecastCombatStrength lastTargetDistrictCombatStrength;

		private BattleArmyScreen battleArmyScreen;

		/// <summary>
		/// Local empire's role in the battle. None means it is not taking part, and then
		/// RefreshUserInstructions shows nothing.
		/// </summary>
		private BattleGroupRoleType role = BattleGroupRoleType.None;

		/// <summary>
		/// <see cref="T:Cyrotor.Mercury.Presentation.PresentationBattle" /> has changed (or the battle guid has changed).
		/// </summary>
		public PresentationBattle PresentationBattle
		{
			get
			{
				return presentationBattle;
			}
			// Battles are compared by guid, with null counting as SimulationEntityGUID.Zero.
			// Assigning a different object with the same guid therefore changes nothing: the old
			// instance stays, handlers are not moved and no event fires.
			private set
			{
				PresentationBattle presentationBattle = this.presentationBattle;
				if (((presentationBattle != null) ? presentationBattle.BattleGuid : SimulationEntityGUID.Zero) != ((value != null) ? value.BattleGuid : SimulationEntityGUID.Zero))
				{
					if (this.presentationBattle != null)
					{
						this.presentationBattle.ActionExecuted -= PresentationBattle_ActionExecuted;
					}
					this.presentationBattle = value;
					if (this.presentationBattle != null)
					{
						this.presentationBattle.ActionExecuted += PresentationBattle_ActionExecuted;
					}
					// Raised only after the ActionExecuted handler has moved, and it passes the
					// new value, which can be null.
					this.PresentationBattleReferenceChanged?.Invoke(value);
				}
			}
		}

		public int SelectedBattleContenderIndex
		{
			get
			{
				return presentationBattleContenderIndex;
			}
			private set
			{
				presentationBattleContenderIndex = value;
			}
		}

		public int PreviewDamageResultsCount => damageResultCount;

		public BattleScreen_BattleActions BattleScreen_BattleActions => battleActions;

		private BattleReportCursor BattleReportCursor
		{
			get
			{
				return battleReportCursor;
			}
			// The old cursor's handlers are removed before the new one's are added. Assigning the
			// same instance again therefore ends with exactly one subscription, not two.
			set
			{
				if (battleReportCursor != null)
				{
					battleReportCursor.BattleReferenceChanged -= BattleReportCursor_BattleReferenceChanged;
					battleReportCursor.SelectedBattleContenderChanged -= BattleReportCursor_SelectedBattleContenderChanged;
				}
				battleReportCursor = value;
				if (battleReportCursor != null)
				{
					battleReportCursor.BattleReferenceChanged += BattleReportCursor_BattleReferenceChanged;
					battleReportCursor.SelectedBattleContenderChanged += BattleReportCursor_SelectedBattleContenderChanged;
				}
			}
		}

		private BattleReportParticipantCursor BattleReportParticipantCursor
		{
			get
			{
				return battleReportParticipantCursor;
			}
			// Same detach-then-attach pattern as BattleReportCursor, for the participant-selection
			// event.
			set
			{
				if (battleReportParticipantCursor != null)
				{
					battleReportParticipantCursor.SelectedParticipantChanged -= BattleReportParticipantCursor_SelectedParticipantChanged;
				}
				battleReportParticipantCursor = value;
				if (battleReportParticipantCursor != null)
				{
					battleReportParticipantCursor.SelectedParticipantChanged += BattleReportParticipantCursor_SelectedParticipantChanged;
				}
			}
		}

		private BattleUnitCursor BattleUnitCursor
		{
			get
			{
				return battleUnitCursor;
			}
			// Same detach-then-attach pattern for the three unit-cursor events that drive the
			// attack preview and the army screen tab.
			set
			{
				if (battleUnitCursor != null)
				{
					battleUnitCursor.BattleActionPreviewReceived -= BattleUnitCursor_BattleActionPreviewReceived;
					battleUnitCursor.SelectedBattleUnitRefreshed -= BattleUnitCursor_SelectedBattleUnitRefreshed;
					battleUnitCursor.SelectedBattleUnitChanged -= BattleUnitCursor_SelectedBattleUnitChanged;
				}
				battleUnitCursor = value;
				if (battleUnitCursor != null)
				{
					battleUnitCursor.BattleActionPreviewReceived += BattleUnitCursor_BattleActionPreviewReceived;
					battleUnitCursor.SelectedBattleUnitRefreshed += BattleUnitCursor_SelectedBattleUnitRefreshed;
					battleUnitCursor.SelectedBattleUnitChanged += BattleUnitCursor_SelectedBattleUnitChanged;
				}
			}
		}

		public event Action<PresentationBattle> PresentationBattleReferenceChanged;

		public event Action BattleActionPreviewChanged;

		/// <summary>
		/// Escape sends the cursor back to the default and consumes the event, so base handling
		/// does not see it.
		/// </summary>
		public override bool CatchInputEvent(ref InputEvent inputEvent)
		{
			if (inputEvent.IsEscapeKey())
			{
				Presentation.PresentationCursorController.ChangeToDefaultCursor(true);
				return true;
			}
			return base.CatchInputEvent(ref inputEvent);
		}

		/// <summary>
		/// The subscriptions start only after the base startup coroutine finishes.
		/// OnPresentationShuttingDown removes exactly this set of handlers.
		/// </summary>
		public override IEnumerator OnPresentationStarted()
		{
			yield return base.OnPresentationStarted();
			GodMode.Toggled += GodMode_Toggled;
			((Snapshot)Snapshots.BattleReinforcementSnapshot).PresentationDataChanged += BattleReinforcementSnapshot_PresentationDataChanged;
			((Snapshot)Snapshots.BattleExternalSupportSnapshot).PresentationDataChanged += BattleExternalSupportSnapshot_PresentationDataChanged;
			((Snapshot)Snapshots.BattleReportSnapshot).PresentationDataChanged += BattleReportSnapshot_PresentationDataChanged;
			PresentationChoreographyController presentationChoreographyController = Presentation.PresentationChoreographyController;
			presentationChoreographyController.UISynchronizationPointReached += PresentationChoreographyController_UISynchronizationPointReached;
			// Wrapping the handler in a new Action still allows removal later, because delegates
			// compare equal by target and method.
			presentationChoreographyController.ForceUISynchronizationPointReached += new Action<SimulationEntityGUID>(PresentationChoreographyController_ForceUISynchronizationPointReached);
		}

		public override void OnPresentationShuttingDown()
		{
			GodMode.Toggled -= GodMode_Toggled;
			((Snapshot)Snapshots.BattleReinforcementSnapshot).PresentationDataChanged -= BattleReinforcementSnapshot_PresentationDataChanged;
			((Snapshot)Snapshots.BattleExternalSupportSnapshot).PresentationDataChanged -= BattleExternalSupportSnapshot_PresentationDataChanged;
			((Snapshot)Snapshots.BattleReportSnapshot).PresentationDataChanged -= BattleReportSnapshot_PresentationDataChanged;
			PresentationChoreographyController presentationChoreographyController = Presentation.PresentationChoreographyController;
			presentationChoreographyController.UISynchronizationPointReached -= PresentationChoreographyController_UISynchronizationPointReached;
			presentationChoreographyController.ForceUISynchronizationPointReached -= new Action<SimulationEntityGUID>(PresentationChoreographyController_ForceUISynchronizationPointReached);
			// The base shutdown runs last, after every handler here is detached.
			base.OnPresentationShuttingDown();
		}

		public override void OnCursorChange(Cyrotor.Mercury.Presentation.Cursor cursor)
		{
			base.OnCursorChange(cursor);
			// Rebinds only while shown. A cursor that is not a BattleReportCursor becomes null
			// through the cast, and BindCursor then clears the battle and all cursors.
			if (base.Shown)
			{
				BindCursor(cursor as BattleReportCursor);
			}
		}

		public override void OnLocalEmpireChange(int localEmpireIndex)
		{
			base.OnLocalEmpireChange(localEmpireIndex);
			// The role is recomputed for the new local empire, with no battle giving None, and the
			// dirty flag makes Refresh redo the instructions.
			role = presentationBattle?.GetRoleFor(localEmpireIndex) ?? BattleGroupRoleType.None;
			Dirtyfy();
		}

		/// <summary>
		/// The purpose of this method is to update the result to match a specific simulationEntity.
		/// If there is any damageResult on an enemy then it will be returned.
		/// </summary>
		/// <param name="simulationEntityGuid">Unique identifier of the simulation entity that you want to see it's damage result.</param>
		/// <param name="result">Is the result that will be filled.</param>
		public void FillPreviewResultFor(SimulationEntityGUID simulationEntityGuid, ref DamageResult result)
		{
			// Linear scan over the valid entries, where the first entry whose Defender matches
			// wins. With no match, or with a count of 0 after ClearAttackPreview, the result is
			// reset to default.
			for (int i = 0; i < damageResultCount; i++)
			{
				if (damageResults[i].Defender == simulationEntityGuid)
				{
					result = damageResults[i];
					return;
				}
			}
			result = default(DamageResult);
		}

		public ref PresentationBattleContender GetSelectedPresentationBattleContender()
		{
			_ = PresentationBattle.Contenders?.Length;
			// Returns a reference into the Contenders array, so callers that write through it
			// change the battle's contender in place. It needs a bound battle and a selected index
			// of zero or more.
			return ref PresentationBattle.Contenders.Data[SelectedBattleContenderIndex];
		}

		public void SelectBattleContender(int empireIndex)
		{
			// The unit and participant cursors back out first so the contender change starts from
			// the report cursor. BattleReportCursor has no null check here, so a report cursor
			// must be bound.
			BattleUnitCursor?.Back();
			BattleReportParticipantCursor?.Back();
			BattleReportCursor.ChangeSelectedBattleContender(empireIndex);
		}

		protected override bool IsReadyForShowing()
		{
			// Adopting the cursor's battle before the check lets the window show only when a
			// battle exists and its state allows selection.
			if (Presentation.PresentationCursorController.CurrentCursor is BattleReportCursor battleReportCursor)
			{
				PresentationBattle = battleReportCursor.Battle;
			}
			return base.IsReadyForShowing() && PresentationBattle != null && PresentationBattle.IsBattleStateValidForSelection;
		}

		protected override void Load()
		{
			((UIBehaviour)attackPreview).LoadIfNecessary();
			// The attack preview is loaded before its UITransform is subscribed to just below.
			base.Load();
			((UIComponent)attackPreview).UITransform.VisibleGloballyChange += AttackPreview_VisibleGloballyChange;
			// These breakdowns are allocated once and reused: CopyTo writes into them and Clear
			// empties them.
			lastAttackerCombatStrength.CombatStrengthBreakdown = new AttackForecastPropertyBreakdownOutput();
			lastTargetUnitCombatStrength.CombatStrengthBreakdown = new AttackForecastPropertyBreakdownOutput();
			lastTargetDistrictCombatStrength.CombatStrengthBreakdown = new AttackForecastPropertyBreakdownOutput();
		}

		protected override void Unload()
		{
			((UIComponent)attackPreview).UITransform.VisibleGloballyChange -= AttackPreview_VisibleGloballyChange;
			base.Unload();
		}

		protected override IEnumerator PostLoad()
		{
			yield return base.PostLoad();
			// battleArmyScreen is fetched before the subpanels, and most handlers below use it
			// without a null check. battleStatus and battleActions receive this screen.
			battleArmyScreen = WindowsUtils.GetWindow<BattleArmyScreen>();
			yield return battleStatus.DoPostLoad(this);
			yield return battleActions.DoPostLoad(this);
			yield return siegePanel.DoPostLoad();
			yield return attackPreview.DoPostLoad();
		}

		protected override void PreUnload()
		{
			// Undoes PostLoad: the army screen reference is dropped and the subpanels pre-unload
			// before the base.
			battleArmyScreen = null;
			attackPreview.PreUnload();
			battleStatus.PreUnload();
			battleActions.PreUnload();
			siegePanel.PreUnload();
			base.PreUnload();
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			// If the current cursor is a report cursor, BindCursor already binds the panels. The
			// binds that follow use the field, which is null when there was no report cursor.
			BindCursor(Presentation.PresentationCursorController.CurrentCursor as BattleReportCursor);
			battleStatus.Bind(presentationBattle);
			battleActions.Bind(presentationBattle);
			// While shown, any cursor movement clears the attack preview.
			Presentation.PresentationCursorController.PositionChanged += PresentationCursorController_PositionChanged;
			int empireIndex = Utils.GameUtils.GetCurrentEmpireInfo().EmpireIndex;
			role = presentationBattle?.GetRoleFor(empireIndex) ?? BattleGroupRoleType.None;
			UITransform.InteractiveSelf = true;
		}

		protected override void OnBeginHide(bool instant)
		{
			base.OnBeginHide(instant);
			// Cursor, instructions and input are released when hiding starts. The panels are
			// unbound only in OnEndHide, after the hide finishes.
			UnbindCursor();
			UserInstructionWindow.Hide();
			Presentation.PresentationCursorController.PositionChanged -= PresentationCursorController_PositionChanged;
			UITransform.InteractiveSelf = false;
		}

		protected override void OnEndHide(bool instant)
		{
			// The preview hides instantly whatever the hide mode, and the panels are unbound
			// before the base finishes hiding.
			attackPreview.Hide(instant: true);
			battleStatus.Unbind();
			battleActions.Unbind();
			empirePlayingIndex = -1;
			base.OnEndHide(instant);
		}

		protected override void SpecificUpdate()
		{
			base.SpecificUpdate();
			if (base.PresentationStarted)
			{
				// Visibility is re-evaluated every update, so the preview follows hover and turn
				// changes without waiting for Refresh.
				attackPreview.UpdateVisibility(HasAnyAttackPreview());
			}
		}

		protected override void Refresh()
		{
			base.Refresh();
			// Nothing is redrawn while hidden or without a battle. The army screen is always
			// marked dirty alongside this window.
			if (base.Shown && PresentationBattle != null)
			{
				((UIContainer)battleArmyScreen).Dirtyfy();
				battleStatus.Refresh(presentationBattle);
				bool canShowActions = BattleScreen_BattleActions.CanBeShown(presentationBattle);
				if (canShowActions)
				{
					// The actions panel is refreshed for the local empire's contender, not for
					// SelectedBattleContenderIndex. Its last argument is true when the panel is
					// currently hidden, and visibility is updated only after the refresh so it
					// shows with current content.
					int contenderIndex = presentationBattle.GetContenderIndex(((Snapshot<GameSnapshot.Data>)Snapshots.GameSnapshot).PresentationData.LocalEmpireInfo.EmpireIndex);
					battleActions.Refresh(presentationBattle, ref presentationBattle.Contenders.Data[contenderIndex], !((UIAbstractShowable)battleActions).Shown);
				}
				((UIAbstractShowable)battleActions).UpdateVisibility(canShowActions);
				bool canShowSiegePanel = BattleScreen_SiegePanel.CanBeShown(presentationBattle);
				// The siege panel follows the same pattern: refresh its content only when it can
				// show, then apply visibility.
				if (canShowSiegePanel)
				{
					siegePanel.Refresh(presentationBattle);
				}
				((UIAbstractShowable)siegePanel).UpdateVisibility(canShowSiegePanel);
				RefreshUserInstructions();
				RefreshTimers(presentationBattle);
				RefreshStampTags();
			}
		}

		private void RefreshStampTags()
		{
			StampUtils.RefreshTagsIfLoaded(ref Stamp, BattleScreen_Tagger);
		}

		private void BattleScreen_Tagger(ref UIStamp stamp)
		{
			// Exactly one help-layer tag is added per refresh. The three deployment states share
			// DeploymentTag, and any state not listed gets DefaultTag.
			switch (presentationBattle.CurrentBattleState)
			{
			case PresentationBattleStatus.Sieging:
				stamp.AddTag(HelpLayerTags.SiegeTag);
				break;
			case PresentationBattleStatus.DeployingParticipants:
			case PresentationBattleStatus.Deployment:
			case PresentationBattleStatus.DeploymentAcknowledge:
				stamp.AddTag(HelpLayerTags.DeploymentTag);
				break;
			case PresentationBattleStatus.WaitingConfirmation:
				stamp.AddTag(HelpLayerTags.ConfirmationTag);
				break;
			default:
				stamp.AddTag(HelpLayerTags.DefaultTag);
				break;
			}
		}

		private void RefreshUserInstructions()
		{
			// Empires not in the battle get no turn instructions.
			if (role == BattleGroupRoleType.None)
			{
				return;
			}
			switch (presentationBattle.CurrentBattleState)
			{
			case PresentationBattleStatus.ContenderRound:
				// The message changes only when the playing empire changes. For example, if the
				// turn moves from empire 1 to empire 0 while the local empire is 1, the opponent
				// message shows once, and later refreshes with 0 do nothing. The local empire's
				// own turn shows for 2 seconds, while the opponent message stays until hidden, for
				// example in OnBeginHide.
				if (empirePlayingIndex != presentationBattle.CurrentPlayingEmpireIndex)
				{
					empirePlayingIndex = presentationBattle.CurrentPlayingEmpireIndex;
					if (empirePlayingIndex == Utils.GameUtils.GetCurrentEmpireInfo().EmpireIndex)
					{
						UserInstructionWindow.ShowForSeconds("%InstructionWindowBattleYourTurn", 2f);
					}
					else
					{
						UserInstructionWindow.Show("%InstructionWindowBattleOpponentTurn");
					}
				}
				break;
			case PresentationBattleStatus.WaitForTurnBegin:
				// Shown on every refresh in this state. Other states leave whatever instruction is
				// already up.
				UserInstructionWindow.Show("%BattlePhaseCombatWillContinueNextTurn");
				break;
			}
		}

		private void RefreshTimers(PresentationBattle presentationBattle)
		{
			// Timers update only when the battle report snapshot has a report for this battle's
			// guid. Otherwise they keep their last values.
			if (!((Snapshot<BattleReportSnapshot.Data>)Snapshots.BattleReportSnapshot).PresentationData.TryGetBattleReport(presentationBattle.BattleGuid, out BattleReport report))
			{
				return;
			}
			int battleMaximumTimerDuration = Utils.GameUtils.MilitaryForce.GetBattleMaximumTimerDuration(report);
			// The report's Timer is passed by reference together with the maximum duration worked
			// out from the same report.
			battleStatus.RefreshTimers(PresentationBattle, ref report.Timer, battleMaximumTimerDuration);
		}

		private void BindCursor(BattleReportCursor newBattleReportCursor)
		{
			if (newBattleReportCursor != null)
			{
				// One cursor object fills up to three fields. The battle is then looked up by guid
				// from the report controller rather than taken from the cursor.
				BattleReportCursor = newBattleReportCursor;
				BattleReportParticipantCursor = newBattleReportCursor as BattleReportParticipantCursor;
				BattleUnitCursor = newBattleReportCursor as BattleUnitCursor;
				SelectedBattleContenderIndex = BattleReportCursor.SelectedContenderIndex;
				PresentationBattle = Presentation.PresentationBattleReportController.GetBattle(newBattleReportCursor.BattleGuid);
				battleStatus.Bind(PresentationBattle);
				battleActions.Bind(PresentationBattle);
				// The army screen changes tab only if it is already open.
				if (((UIAbstractShowable)battleArmyScreen).Shown)
				{
					battleArmyScreen.SetCurrentMode(GetBattleArmyScreenPreferredTab());
				}
				((UIContainer)this).Dirtyfy();
			}
			else
			{
				// Clearing the battle first detaches its ActionExecuted handler, and each cursor
				// setter then detaches its own handlers.
				PresentationBattle = null;
				BattleUnitCursor = null;
				BattleReportParticipantCursor = null;
				BattleReportCursor = null;
			}
			((IUIWindowsService)WindowsUtils.WindowsService).Dirtyfy();
		}

		private void UnbindCursor()
		{
			// The setters detach each handler as the battle and cursors are set to null.
			PresentationBattle = null;
			BattleUnitCursor = null;
			BattleReportCursor = null;
			((IUIWindowsService)WindowsUtils.WindowsService).Dirtyfy();
		}

		private bool HasAnyAttackPreview()
		{
			// A preview needs cached results, a friendly unit selected with an enemy hovered, and
			// the local empire to be the one playing.
			if (damageResultCount <= 0)
			{
				return false;
			}
			if (!PresentationBattle.HasFriendlySelectedAndEnemyHoveredForPreview())
			{
				return false;
			}
			if (PresentationBattle.CurrentPlayingEmpireIndex != ((Snapshot<GameSnapshot.Data>)Snapshots.GameSnapshot).PresentationData.LocalEmpireInfo.EmpireIndex)
			{
				return false;
			}
			return true;
		}

		private void RefreshAttackPreview(RequestBattleActionPreview previewRequest)
		{
			damageResultCount = previewRequest.DamageResultsCount;
			// damageResults is passed by ref so the copy can replace or grow the array. The count
			// is taken from the request, not from the array length.
			ArrayExtension.CopyTo<DamageResult>(previewRequest.AllDamageResults, ref damageResults);
			previewRequest.AttackerCombatStrength.CopyTo(ref lastAttackerCombatStrength);
			previewRequest.TargetUnitCombatStrength.CopyTo(ref lastTargetUnitCombatStrength);
			previewRequest.TargetDistrictCombatStrength.CopyTo(ref lastTargetDistrictCombatStrength);
			// Listeners are notified only after the count, the results and all three strengths are
			// copied.
			this.BattleActionPreviewChanged?.Invoke();
		}

		private void ClearAttackPreview()
		{
			// Acting only when results exist means repeated calls, such as one per cursor move,
			// raise BattleActionPreviewChanged once.
			if (damageResultCount > 0)
			{
				damageResultCount = 0;
				lastAttackerCombatStrength.CombatStrengthBreakdown.Clear();
				lastTargetUnitCombatStrength.CombatStrengthBreakdown.Clear();
				lastTargetDistrictCombatStrength.CombatStrengthBreakdown.Clear();
				this.BattleActionPreviewChanged?.Invoke();
			}
		}

		private BattleArmyScreenMode GetBattleArmyScreenPreferredTab(bool selectedContenderChanged = false)
		{
			// Checks run in order. A contender change always gives InBattle. A unit with a valid
			// battle gives Reinforcement while in reserve, otherwise InBattle. A participant gives
			// InBattle once all its units are deployed or dead or it is the leader, otherwise
			// Reinforcement. Otherwise the external support tab is kept if it is already showing
			// or if the cursor is an external support cursor, and InBattle is the fallback.
			if (selectedContenderChanged)
			{
				return BattleArmyScreenMode.InBattle;
			}
			if (battleUnitCursor != null && battleUnitCursor.BattleUnit != null && battleUnitCursor.BattleGuid.IsValid)
			{
				if (battleUnitCursor.BattleUnit.BattleUnitInfo.BattleUnitState != BattleUnitState.InReserve)
				{
					return BattleArmyScreenMode.InBattle;
				}
				return BattleArmyScreenMode.Reinforcement;
			}
			if (battleReportParticipantCursor != null && battleReportParticipantCursor.BattleParticipant != null && battleReportParticipantCursor.ParticipantGuid.IsValid)
			{
				if (battleReportParticipantCursor.BattleParticipant.ParticipantInfo.AreAllUnitsDeployedOrDead() || battleReportParticipantCursor.BattleParticipant.ParticipantInfo.ParticipantRole == ParticipantRole.Leader)
				{
					return BattleArmyScreenMode.InBattle;
				}
				return BattleArmyScreenMode.Reinforcement;
			}
			if (battleArmyScreen.CurrentBattleArmyScreenMode == BattleArmyScreenMode.ExternalSupport)
			{
				return BattleArmyScreenMode.ExternalSupport;
			}
			if (Presentation.PresentationCursorController.CurrentCursor is BattleReportExternalSupportCursor)
			{
				return BattleArmyScreenMode.ExternalSupport;
			}
			return BattleArmyScreenMode.InBattle;
		}

		private void AttackPreview_VisibleGloballyChange(bool state)
		{
			// While the attack preview is visible anywhere, the actions panel is told its parent
			// is opaque, and it is told the parent is clear once the preview goes.
			if (state)
			{
				battleActions.OnParentIsOpaque();
			}
			else
			{
				battleActions.OnParentIsClear();
			}
		}

		private void GodMode_Toggled(bool toggled)
		{
			((UIContainer)this).Dirtyfy();
		}

		private void PresentationCursorController_PositionChanged(WorldPosition newPosition, WorldPosition previousPosition)
		{
			ClearAttackPreview();
		}

		private void PresentationBattle_ActionExecuted(PresentationBattle presentationBattleReport)
		{
			((UIContainer)this).Dirtyfy();
		}

		private void BattleReportCursor_BattleReferenceChanged(PresentationBattle newPresentationBattle)
		{
			PresentationBattle previousPresentationBattle = this.presentationBattle;
			SimulationEntityGUID newBattleGuid = (newPresentationBattle != null) ? newPresentationBattle.BattleGuid : SimulationEntityGUID.Zero;
			// Same guid comparison as the PresentationBattle setter, so a new object for the same
			// battle is ignored.
			if (((previousPresentationBattle != null) ? previousPresentationBattle.BattleGuid : SimulationEntityGUID.Zero) == newBattleGuid)
			{
				return;
			}
			PresentationBattle = newPresentationBattle;
			// Panels are rebound only for a real battle with a valid guid. Clearing the battle
			// just detaches its handler.
			if (PresentationBattle != null && newBattleGuid.IsValid)
			{
				battleStatus.Bind(presentationBattle);
				battleActions.Bind(presentationBattle);
				((UIContainer)this).Dirtyfy();
			}
		}

		private void BattleReportCursor_SelectedBattleContenderChanged(int selectedContenderIndex)
		{
			// A repeated index is ignored. A negative index is stored, but it does not change the
			// tab or mark the window dirty.
			if (SelectedBattleContenderIndex != selectedContenderIndex)
			{
				SelectedBattleContenderIndex = selectedContenderIndex;
				if (SelectedBattleContenderIndex >= 0)
				{
					battleArmyScreen.SetCurrentMode(GetBattleArmyScreenPreferredTab(selectedContenderChanged: true));
					((UIContainer)this).Dirtyfy();
				}
			}
		}

		private void BattleUnitCursor_BattleActionPreviewReceived(RequestBattleActionPreview previewRequest)
		{
			// A preview is kept only if it has results and a friendly unit is selected with an
			// enemy hovered. Anything else clears the cached preview.
			if (previewRequest.DamageResultsCount > 0 && presentationBattle.HasFriendlySelectedAndEnemyHoveredForPreview())
			{
				RefreshAttackPreview(previewRequest);
				attackPreview.Refresh(presentationBattle, ref lastAttackerCombatStrength, ref lastTargetUnitCombatStrength, ref lastTargetDistrictCombatStrength, damageResults, damageResultCount);
			}
			else
			{
				ClearAttackPreview();
			}
		}

		private void BattleUnitCursor_SelectedBattleUnitChanged(SimulationEntityGUID battleGUID, SimulationEntityGUID battleUnitGUID)
		{
			// Unit selection changes the tab only while the army screen is open.
			if (((UIAbstractShowable)battleArmyScreen).Shown)
			{
				battleArmyScreen.SetCurrentMode(GetBattleArmyScreenPreferredTab());
				((UIContainer)battleArmyScreen).Dirtyfy();
			}
		}

		private void BattleUnitCursor_SelectedBattleUnitRefreshed()
		{
			// Same as a selection change: the tab is re-chosen because the unit's reserve state
			// can change.
			if (((UIAbstractShowable)battleArmyScreen).Shown)
			{
				battleArmyScreen.SetCurrentMode(GetBattleArmyScreenPreferredTab());
				((UIContainer)battleArmyScreen).Dirtyfy();
			}
		}

		private void BattleReportParticipantCursor_SelectedParticipantChanged(SimulationEntityGUID battleGUID, SimulationEntityGUID participantGUID)
		{
			// Unlike the unit handlers, this runs even when the army screen is not open, provided
			// the battle allows selection.
			if (PresentationBattle != null && PresentationBattle.IsBattleStateValidForSelection)
			{
				battleArmyScreen.SetCurrentMode(GetBattleArmyScreenPreferredTab());
				((UIContainer)battleArmyScreen).Dirtyfy();
			}
		}

		private void BattleReinforcementSnapshot_PresentationDataChanged()
		{
			// Reinforcement data changes only need the army screen redrawn.
			if (PresentationBattle != null && PresentationBattle.IsBattleStateValidForSelection)
			{
				((UIContainer)battleArmyScreen).Dirtyfy();
			}
		}

		private void BattleExternalSupportSnapshot_PresentationDataChanged()
		{
			// External support data changes only need the army screen redrawn.
			if (PresentationBattle != null && PresentationBattle.IsBattleStateValidForSelection)
			{
				((UIContainer)battleArmyScreen).Dirtyfy();
			}
		}

		private void BattleReportSnapshot_PresentationDataChanged()
		{
			if (PresentationBattle == null || !PresentationBattle.IsBattleStateValidForSelection)
			{
				return;
			}
			// Timers are refreshed on every report change.
			RefreshTimers(PresentationBattle);
			if (battleUnitCursor?.BattleUnit != null)
			{
				PresentationBattleUnit battleUnit = battleUnitCursor.BattleUnit;
				BattleOrderStatus battleUnitCurrentBattleOrderStatus = PresentationUtils.MilitaryForce.GetBattleUnitCurrentBattleOrderStatus(ref battleUnit.BattleUnitInfoRef);
				// Once the selected unit's current order is executed, canceled or refused, its
				// attack preview no longer applies and is dropped.
				if (battleUnitCurrentBattleOrderStatus == BattleOrderStatus.Executed || battleUnitCurrentBattleOrderStatus == BattleOrderStatus.Canceled || battleUnitCurrentBattleOrderStatus == BattleOrderStatus.Refused)
				{
					ClearAttackPreview();
				}
			}
		}

		private void PresentationChoreographyController_UISynchronizationPointReached(SimulationEntityGUID attackerGUID, SimulationEntityGUID defenderGUID)
		{
			if (PresentationBattle != null && PresentationBattle.IsBattleStateValidForSelection)
			{
				// Both units of the exchange are refreshed once the choreography reaches its UI
				// synchronization point.
				battleArmyScreen.RefreshSpecificUnitAfterChoreography(attackerGUID);
				battleArmyScreen.RefreshSpecificUnitAfterChoreography(defenderGUID);
			}
		}

		private void PresentationChoreographyController_ForceUISynchronizationPointReached(SimulationEntityGUID unitGUID)
		{
			if (PresentationBattle != null && PresentationBattle.IsBattleStateValidForSelection)
			{
				// A forced synchronization point refreshes just the one unit it names.
				battleArmyScreen.RefreshSpecificUnitAfterChoreography(unitGUID);
			}
		}
	}
}

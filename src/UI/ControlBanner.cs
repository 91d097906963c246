/*
 * Keeps the control banner's three toggle buttons (technology, society, religion), the separate
 * empire banner toggle, the matching full screens and the presentation cursor in step. Each input
 * is turned into an Action and passed to TryTransition: public requests, toggle switches, screen
 * visibility changes, cursor changes and exit input. TryTransition asks ComputeNextState for the
 * target state, then runs Leave on the old state and Enter on the new one, or ActOn when the state
 * stays the same. Leave looks at the cause to decide whether to hide the old screen and reset the
 * cursor, so one state change can have different side effects. PostLoad must run before
 * presentation start, because it creates the buttons and subscriptions that Initialize, Refresh
 * and the handlers use.
 */
using Cyrotor.Mercury.Data.HelpLayer;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.UI.Windows;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI.Interactables;
using Cyrotor.UI;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI.Tooltips;
using UnityEngine;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Windows;
using System.Collections;

namespace Cyrotor.Mercury.UI {
	public class ControlBanner : GameWindow, IInGameOverlayWindow {
		/// <summary>
		/// Raw machine state; the public State property reports None instead whenever the window is
		/// hidden.
		/// </summary>
		private ControlBannerState currentState;
		/// <summary>
		/// Action that put the banner into currentState. ComputeNextState reads it so that a
		/// screen-hidden event returns to None only when that same screen's shown event caused the
		/// state.
		/// </summary>
		private Action currentStateCause;
		/// <summary>
		/// Re-entrancy guard. Leave and Enter flip toggles, hide windows and change the cursor, and
		/// those can raise Switch, VisibilityChange or CursorChange handlers that call
		/// TryTransition again. While this flag is set, such nested calls are dropped and return
		/// false.
		/// </summary>
		private bool isTransitioning;

		[SerializeField]
		private ControlBannerFxHandler controlBannerFxHandler;

		[Header("Buttons")]
		[SerializeField]
		private ControlBannerToggle controlBannerToggleSample;
		[SerializeField]
		private UITransform controlBannerTogglesTable;
		[SerializeField]
		private StyleAdditionalTagListeners styleTagsListener;

		[Header("Tooltips")]
		[SerializeField]
		private UITooltipClassDefinition religionTooltipClass;
		[SerializeField]
		private UITooltipClassDefinition societyTooltipClass;
		[SerializeField]
		private UITooltipClassDefinition technologyTooltipClass;
		[SerializeField]
		private UITooltipClassDefinition empireTooltipClass;

		private ControlBannerToggle technologyButton;
		private TechnologyScreen technologyScreen;
		private ControlBannerToggle societyButton;
		private CivicsScreen civicsScreen;
		private ControlBannerToggle religionButton;
		private ReligionTenetsScreen religionTenetsScreen;
		private EmpireBanner empireBanner;
		private EmpireScreen empireScreen;

		/// <summary>
		/// Horizontal tooltip anchors, one per toggle button. RefreshTooltipsVisualAnchor hands
		/// them out in order to the shown buttons only, so with society and religion shown they get
		/// 0.1 and 0.5.
		/// </summary>
		private float[] tooltipVisualAnchors = new float[] { 0.1f, 0.5f, 0.9f };
		/// <summary>
		/// Title holders, one per tooltip; PostLoad fills in the titles and BindAllTooltips passes
		/// these objects as the tooltip targets.
		/// </summary>
		private TooltipTarget technologyTooltipTarget = new TooltipTarget();
		private TooltipTarget societyTooltipTarget = new TooltipTarget();
		private TooltipTarget religionTooltipTarget = new TooltipTarget();
		private TooltipTarget empireTooltipTarget = new TooltipTarget();

		/// <summary>
		/// Raised only after a transition that really changed the state, once Enter has finished
		/// and the guard is cleared.
		/// </summary>
		public event System.Action<ControlBannerState> StateChanged;
		/// <summary>
		/// Raised by UpdateButtonsVisibility when the number of shown toggle buttons differs from
		/// before the update.
		/// </summary>
		public event System.Action VisibleButtonsCountChanged;

		/// <summary>
		/// Hiding the window masks the state as None. Because of this, a shortcut pressed while the
		/// banner is hidden always counts as a request to open.
		/// </summary>
		public ControlBannerState State {
			get {
				if (Hidden) {
					return ControlBannerState.None;
				}
				return currentState;
			}
		}

		/// <summary>
		/// Counts only the three toggle buttons, not the empire banner. Returns 0 before loading
		/// completes because the button fields are assigned in PostLoad.
		/// </summary>
		public int VisibleButtonsCount {
			get {
				if (LoadingState != LoadingState.Loaded) {
					return 0;
				}
				return (technologyButton.Shown ? 1 : 0) + (societyButton.Shown ? 1 : 0) + (religionButton.Shown ? 1 : 0);
			}
		}

		/// <summary>
		/// Calls Enter directly instead of going through TryTransition, so it raises no
		/// StateChanged; entering None binds every tooltip. It then replays the current cursor
		/// through the cursor handler, so a cursor that is already active sets the starting state:
		/// a religion cursor moves the banner straight to Religion.
		/// </summary>
		private void Initialize() {
			currentState = ControlBannerState.None;
			technologyButton.Toggle.State = false;
			societyButton.Toggle.State = false;
			religionButton.Toggle.State = false;
			Enter(ControlBannerState.None, Action.Initialize);
			PresentationCursorController_CursorChange(Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor);
		}

		/// <summary>
		/// Requests None first so any open screen closes through the normal Leave path, then leaves
		/// None to unbind the tooltips that Enter(None) bound.
		/// </summary>
		private void Release() {
			RequestNoneState();
			Leave(ControlBannerState.None, Action.Release);
		}

		/// <summary>
		/// Returns true only when the state changed; CatchInputEvent relies on this to decide
		/// whether an exit input was consumed. If the target equals the current state, ActOn
		/// applies its in-state side effects and the call returns false. Leave runs before
		/// currentState is overwritten so it still acts on the old state; Enter runs after, on the
		/// new one.
		/// </summary>
		private bool TryTransition(Action action) {
			if (isTransitioning) {
				return false;
			}
			ControlBannerState nextState = ComputeNextState(action);
			if (nextState == currentState) {
				ActOn(currentState, action);
				return false;
			}
			isTransitioning = true;
			Leave(currentState, action);
			currentState = nextState;
			currentStateCause = action;
			Enter(currentState, action);
			isTransitioning = false;
			StateChanged?.Invoke(currentState);
			return true;
		}

		/// <summary>
		/// Switches on the toggle that belongs to the state, then applies that state's cursor or
		/// screen effects. Tooltips are bound only on entering None, and Leave(None) unbinds them.
		/// Whatever the state, the windows service is marked dirty at the end.
		/// </summary>
		private void Enter(ControlBannerState state, Action cause) {
			switch (state) {
			case ControlBannerState.None:
				BindAllTooltips();
				RefreshTooltipsVisualAnchor();
				break;
			case ControlBannerState.Technology:
				technologyButton.Toggle.State = true;
				// The technology and empire states use the default cursor, so any other cursor is
				// replaced.
				if (!(Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is DefaultCursor)) {
					Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.ChangeToDefaultCursor(true);
				}
				break;
			case ControlBannerState.Society:
				societyButton.Toggle.State = true;
				// The society cursor is set only for these causes. Entering because of
				// Cursor_Society leaves the cursor untouched, since it is already a society
				// cursor.
				if (cause == Action.Request_Society || cause == Action.Toggle_Society || cause == Action.ScreenShown_Society) {
					Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.ChangeToSocietyCursor();
				}
				break;
			case ControlBannerState.Religion:
				religionButton.Toggle.State = true;
				// Request_Religion is listed here, as in the society case, so a requested
				// religion state switches to the religion cursor.
				if (cause == Action.Request_Religion || cause == Action.Toggle_Religion || cause == Action.ScreenShown_Religion) {
					Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.ChangeToReligionCursor();
				}
				break;
			case ControlBannerState.Empire:
				empireBanner.Toggle.State = true;
				if (!(Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is DefaultCursor)) {
					Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.ChangeToDefaultCursor(true);
				}
				// The empire screen is shown only when the empire toggle caused the entry. When
				// the cause is ScreenShown_Empire, the screen is already showing.
				if (cause == Action.Toggle_Empire) {
					// If the empire has factions left to choose (count above 0), the screen opens
					// on the next faction choice; otherwise it uses the default method. This is
					// set before ShowWindow is called.
					empireScreen.NextOpenMethod = Utils.GameUtils.GetCurrentEmpireInfo().NextUnlockedFactionsCount > 0 ? EmpireScreen.OpenMethod.NextFactionChoice : EmpireScreen.OpenMethod.Default;
					WindowsUtils.ShowWindow(empireScreen, false);
				}
				break;
			case ControlBannerState.Diplomacy:
				break;
			}
			WindowsUtils.WindowsService.Dirtyfy();
		}

		/// <summary>
		/// Turns off the state's toggle, then uses the cause to decide what else to undo. Causes
		/// not listed leave the screen as it is; for example, leaving Technology on
		/// ScreenHidden_Technology does not hide a screen that is already hiding.
		/// </summary>
		private void Leave(ControlBannerState state, Action cause) {
			switch (state) {
			case ControlBannerState.None:
				UnbindAllTooltips();
				break;
			case ControlBannerState.Technology:
				technologyButton.Toggle.State = false;
				// Every listed cause closes the technology screen; none of them touch the cursor.
				switch (cause) {
				case Action.Request_None:
				case Action.Request_Society:
				case Action.Cursor_Diplomacy:
				case Action.Cursor_Religion:
				case Action.Cursor_Society:
				case Action.Toggle_Religion:
				case Action.Toggle_Society:
				case Action.Toggle_Empire:
				case Action.Toggle_Off:
				case Action.ScreenShown_Religion:
				case Action.ScreenShown_Society:
				case Action.ScreenShown_Empire:
					WindowsUtils.HideWindow(technologyScreen, false);
					break;
				}
				break;
			case ControlBannerState.Society:
				societyButton.Toggle.State = false;
				switch (cause) {
				// A cursor change ends the state: the screen closes but the cursor is left alone,
				// because the new cursor came from that change.
				case Action.Cursor_Diplomacy:
				case Action.Cursor_Religion:
				case Action.Cursor_Default:
				case Action.Cursor_Other:
					WindowsUtils.HideWindow(civicsScreen, false);
					break;
				// Any other listed cause also restores the default cursor, which takes away the
				// society cursor that Enter may have set.
				case Action.Request_None:
				case Action.Request_Technology:
				case Action.Toggle_Technology:
				case Action.Toggle_Religion:
				case Action.Toggle_Empire:
				case Action.Toggle_Off:
				case Action.ScreenShown_Technology:
				case Action.ScreenShown_Religion:
				case Action.ScreenHidden_Society:
				case Action.ScreenShown_Empire:
					WindowsUtils.HideWindow(civicsScreen, false);
					Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.ChangeToDefaultCursor(true);
					break;
				}
				break;
			case ControlBannerState.Religion:
				religionButton.Toggle.State = false;
				switch (cause) {
				// As in the society case, cursor-driven leaves only hide the screen and leave the
				// new cursor in place.
				case Action.Cursor_Diplomacy:
				case Action.Cursor_Society:
				case Action.Cursor_Default:
				case Action.Cursor_Other:
					WindowsUtils.HideWindow(religionTenetsScreen, false);
					break;
				// Non-cursor causes hide the tenets screen and put back the default cursor.
				case Action.Request_None:
				case Action.Request_Technology:
				case Action.Request_Society:
				case Action.Exit:
				case Action.Toggle_Technology:
				case Action.Toggle_Society:
				case Action.Toggle_Empire:
				case Action.Toggle_Off:
				case Action.ScreenShown_Technology:
				case Action.ScreenHidden_Religion:
				case Action.ScreenShown_Society:
				case Action.ScreenShown_Empire:
					WindowsUtils.HideWindow(religionTenetsScreen, false);
					Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.ChangeToDefaultCursor(true);
					break;
				}
				break;
			case ControlBannerState.Empire:
				empireBanner.Toggle.State = false;
				// The empire screen is closed for every listed cause. ScreenHidden_Empire is not
				// listed because the screen is already hiding.
				switch (cause) {
				case Action.Request_None:
				case Action.Request_Technology:
				case Action.Request_Society:
				case Action.Cursor_Diplomacy:
				case Action.Cursor_Religion:
				case Action.Cursor_Society:
				case Action.Toggle_Technology:
				case Action.Toggle_Religion:
				case Action.Toggle_Society:
				case Action.Toggle_Off:
				case Action.ScreenShown_Technology:
				case Action.ScreenShown_Religion:
				case Action.ScreenShown_Society:
					WindowsUtils.HideWindow(empireScreen, false);
					break;
				}
				break;
			case ControlBannerState.Diplomacy:
				// Depends on enum order: values 8 to 12 are exactly the five cursor actions. For
				// any other cause the default cursor is restored; for example, Toggle_Technology
				// (13) falls outside the range. Inserting or renumbering Action members must keep
				// the cursor actions contiguous.
				if (cause < Action.Cursor_Diplomacy || cause > Action.Cursor_Other) {
					Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.ChangeToDefaultCursor(true);
				}
				break;
			}
		}

		/// <summary>
		/// Side effects for actions that leave the state unchanged. In Technology or Empire, a
		/// Cursor_Other change keeps the state but hides that state's screen. In Technology,
		/// showing the screen again forces the default cursor back.
		/// </summary>
		private void ActOn(ControlBannerState state, Action action) {
			switch (state) {
			case ControlBannerState.Technology:
				if (action == Action.ScreenShown_Technology) {
					if (!(Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is DefaultCursor)) {
						Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.ChangeToDefaultCursor(true);
					}
				} else if (action == Action.Cursor_Other) {
					WindowsUtils.HideWindow<TechnologyScreen>(false);
				}
				break;
			case ControlBannerState.Empire:
				if (action == Action.Cursor_Other) {
					WindowsUtils.HideWindow<EmpireScreen>(false);
				}
				break;
			}
		}

		/// <summary>
		/// Two-level table: first on currentState, then on the action. Actions that should never
		/// arrive in a given state log an error and break out. They then fall through to the
		/// warning below and return currentState, so TryTransition treats them as no change and
		/// both messages are logged.
		/// </summary>
		private ControlBannerState ComputeNextState(Action action) {
			switch (currentState) {
			case ControlBannerState.None:
				switch (action) {
				case Action.Request_None:
				case Action.Exit:
				case Action.Cursor_Default:
				case Action.Cursor_Other:
					return ControlBannerState.None;
				case Action.Request_Technology:
				case Action.Toggle_Technology:
				case Action.ScreenShown_Technology:
					return ControlBannerState.Technology;
				case Action.Request_Religion:
				case Action.Cursor_Religion:
				case Action.Toggle_Religion:
				case Action.ScreenShown_Religion:
					return ControlBannerState.Religion;
				case Action.Request_Society:
				case Action.Cursor_Society:
				case Action.Toggle_Society:
				case Action.ScreenShown_Society:
					return ControlBannerState.Society;
				case Action.Toggle_Empire:
				case Action.ScreenShown_Empire:
					return ControlBannerState.Empire;
				case Action.Cursor_Diplomacy:
					return ControlBannerState.Diplomacy;
				case Action.Toggle_Off:
				case Action.ScreenHidden_Technology:
				case Action.ScreenHidden_Religion:
				case Action.ScreenHidden_Society:
				case Action.ScreenHidden_Empire:
					// Closing toggles and hidden-screen events cannot come from None, because no
					// toggle is on and no tracked screen was opened through this machine.
					Cyrotor.Diagnostics.LogError("[ControlBanner] ComputeState from 'None': Action '{0}' shouldn't have been sent.", action);
					break;
				}
				break;
			case ControlBannerState.Technology:
				switch (action) {
				case Action.Exit:
					// Exit closes the technology state only when its screen is not shown.
					// Otherwise the state stays Technology, TryTransition returns false, and the
					// exit input is not caught here.
					if (!technologyScreen.Shown) {
						return ControlBannerState.None;
					}
					return ControlBannerState.Technology;
				case Action.Request_Technology:
				case Action.ScreenShown_Technology:
					return ControlBannerState.Technology;
				case Action.Request_None:
				case Action.Toggle_Off:
					return ControlBannerState.None;
				case Action.Request_Religion:
				case Action.Cursor_Religion:
				case Action.Toggle_Religion:
				case Action.ScreenShown_Religion:
					return ControlBannerState.Religion;
				case Action.Request_Society:
				case Action.Cursor_Society:
				case Action.Toggle_Society:
				case Action.ScreenShown_Society:
					return ControlBannerState.Society;
				case Action.Toggle_Empire:
				case Action.ScreenShown_Empire:
					return ControlBannerState.Empire;
				case Action.Cursor_Diplomacy:
					return ControlBannerState.Diplomacy;
				// Technology survives cursor changes to default or other cursors; ActOn hides the
				// screen for Cursor_Other.
				case Action.Cursor_Default:
				case Action.Cursor_Other:
					return ControlBannerState.Technology;
				case Action.ScreenHidden_Technology:
					// Example: after Toggle_Technology the cause is Toggle_Technology, so
					// ScreenHidden_Technology keeps Technology. After ScreenShown_Technology, the
					// same event drops to None.
					if (currentStateCause == Action.ScreenShown_Technology) {
						return ControlBannerState.None;
					}
					return ControlBannerState.Technology;
				case Action.Toggle_Technology:
				case Action.ScreenHidden_Religion:
				case Action.ScreenHidden_Society:
				case Action.ScreenHidden_Empire:
					Cyrotor.Diagnostics.LogError("[ControlBanner] ComputeState from 'Technology': Action '{0}' shouldn't have been sent.", action);
					break;
				}
				break;
			case ControlBannerState.Society:
				switch (action) {
				case Action.Request_Society:
				// Unlike Technology, Exit keeps Society without checking whether the screen is
				// shown.
				case Action.Exit:
				case Action.Cursor_Society:
				case Action.ScreenShown_Society:
					return ControlBannerState.Society;
				case Action.Request_None:
				// Moving away from the society cursor ends the society state. Leave then hides the
				// civics screen and keeps the new cursor.
				case Action.Cursor_Default:
				case Action.Cursor_Other:
				case Action.Toggle_Off:
					return ControlBannerState.None;
				case Action.Request_Technology:
				case Action.Toggle_Technology:
				case Action.ScreenShown_Technology:
					return ControlBannerState.Technology;
				case Action.Request_Religion:
				case Action.Cursor_Religion:
				case Action.Toggle_Religion:
				case Action.ScreenShown_Religion:
					return ControlBannerState.Religion;
				case Action.Toggle_Empire:
				case Action.ScreenShown_Empire:
					return ControlBannerState.Empire;
				case Action.Cursor_Diplomacy:
					return ControlBannerState.Diplomacy;
				case Action.ScreenHidden_Society:
					if (currentStateCause == Action.ScreenShown_Society) {
						return ControlBannerState.None;
					}
					return ControlBannerState.Society;
				case Action.Toggle_Society:
				case Action.ScreenHidden_Technology:
				case Action.ScreenHidden_Religion:
				case Action.ScreenHidden_Empire:
					Cyrotor.Diagnostics.LogError("[ControlBanner] ComputeState from 'Society': Action '{0}' shouldn't have been sent.", action);
					break;
				}
				break;
			case ControlBannerState.Religion:
				switch (action) {
				case Action.Request_Religion:
				case Action.Exit:
				case Action.Cursor_Religion:
				case Action.ScreenShown_Religion:
					return ControlBannerState.Religion;
				case Action.Request_None:
				case Action.Cursor_Default:
				case Action.Cursor_Other:
				case Action.Toggle_Off:
					return ControlBannerState.None;
				case Action.Request_Technology:
				case Action.Toggle_Technology:
				case Action.ScreenShown_Technology:
					return ControlBannerState.Technology;
				case Action.Request_Society:
				case Action.Cursor_Society:
				case Action.Toggle_Society:
				case Action.ScreenShown_Society:
					return ControlBannerState.Society;
				case Action.Toggle_Empire:
				case Action.ScreenShown_Empire:
					return ControlBannerState.Empire;
				case Action.Cursor_Diplomacy:
					return ControlBannerState.Diplomacy;
				case Action.ScreenHidden_Religion:
					if (currentStateCause == Action.ScreenShown_Religion) {
						return ControlBannerState.None;
					}
					return ControlBannerState.Religion;
				case Action.Toggle_Religion:
				case Action.ScreenHidden_Technology:
				case Action.ScreenHidden_Society:
				case Action.ScreenHidden_Empire:
					Cyrotor.Diagnostics.LogError("[ControlBanner] ComputeState from 'Religion': Action '{0}' shouldn't have been sent.", action);
					break;
				}
				break;
			case ControlBannerState.Empire:
				switch (action) {
				// The empire state ignores Exit and every non-panel cursor. Its screen hiding
				// returns to None with no cause check, unlike the other three screens.
				case Action.Exit:
				case Action.Cursor_Default:
				case Action.Cursor_Other:
				case Action.ScreenShown_Empire:
					return ControlBannerState.Empire;
				case Action.Request_None:
				case Action.Toggle_Off:
				case Action.ScreenHidden_Empire:
					return ControlBannerState.None;
				case Action.Request_Religion:
				case Action.Cursor_Religion:
				case Action.Toggle_Religion:
				case Action.ScreenShown_Religion:
					return ControlBannerState.Religion;
				case Action.Request_Society:
				case Action.Cursor_Society:
				case Action.Toggle_Society:
				case Action.ScreenShown_Society:
					return ControlBannerState.Society;
				case Action.Request_Technology:
				case Action.Toggle_Technology:
				case Action.ScreenShown_Technology:
					return ControlBannerState.Technology;
				case Action.Cursor_Diplomacy:
					return ControlBannerState.Diplomacy;
				case Action.Toggle_Empire:
				case Action.ScreenHidden_Technology:
				case Action.ScreenHidden_Religion:
				case Action.ScreenHidden_Society:
					Cyrotor.Diagnostics.LogError("[ControlBanner] ComputeState from 'Empire': Action '{0}' shouldn't have been sent.", action);
					break;
				}
				break;
			case ControlBannerState.Diplomacy:
				switch (action) {
				// Diplomacy is reached only through Cursor_Diplomacy and drops to None on a
				// default or other cursor, so it follows the diplomatic cursor. Entering and
				// staying in it has no other side effect.
				case Action.Exit:
				case Action.Cursor_Diplomacy:
					return ControlBannerState.Diplomacy;
				case Action.Request_None:
				case Action.Cursor_Default:
				case Action.Cursor_Other:
				case Action.Toggle_Off:
				case Action.ScreenHidden_Empire:
					return ControlBannerState.None;
				case Action.Request_Religion:
				case Action.Cursor_Religion:
				case Action.Toggle_Religion:
				case Action.ScreenShown_Religion:
					return ControlBannerState.Religion;
				case Action.Request_Society:
				case Action.Cursor_Society:
				case Action.Toggle_Society:
				case Action.ScreenShown_Society:
					return ControlBannerState.Society;
				case Action.Request_Technology:
				case Action.Toggle_Technology:
				case Action.ScreenShown_Technology:
					return ControlBannerState.Technology;
				case Action.Toggle_Empire:
				case Action.ScreenShown_Empire:
					return ControlBannerState.Empire;
				case Action.ScreenHidden_Technology:
				case Action.ScreenHidden_Religion:
				case Action.ScreenHidden_Society:
					Cyrotor.Diagnostics.LogError("[ControlBanner] ComputeState from 'Diplomacy': Action '{0}' shouldn't have been sent.", action);
					break;
				}
				break;
			}
			// Reached by every error case above and by any action a state does not list, such as
			// None, Initialize or Release; the current state is kept.
			Cyrotor.Diagnostics.LogWarning("[ControlBanner] ComputeState from '{0}': Action '{1}' is not handled.", currentState, action);
			return currentState;
		}

		/// <summary>
		/// True when any of the three toggle buttons is shown or is now allowed to show. The null
		/// checks make it false before PostLoad has assigned the buttons. The empire banner is not
		/// considered.
		/// </summary>
		public bool ShouldBeShown() {
			bool shouldBeShown = false;
			shouldBeShown |= religionButton != null && (religionButton.Shown || CanShowReligionButton());
			shouldBeShown |= societyButton != null && (societyButton.Shown || CanShowSocietyButton());
			shouldBeShown |= technologyButton != null && (technologyButton.Shown || CanShowTechnologyButton());
			return shouldBeShown;
		}

		/// <summary>
		/// The public request methods discard TryTransition's result, so callers cannot tell
		/// whether the state changed.
		/// </summary>
		public void RequestTechnologyState() {
			TryTransition(Action.Request_Technology);
		}

		public void RequestSocietyState() {
			TryTransition(Action.Request_Society);
		}

		public void RequestReligionState() {
			TryTransition(Action.Request_Religion);
		}

		public void RequestNoneState() {
			TryTransition(Action.Request_None);
		}

		/// <summary>
		/// Subscribes first, then sets button visibility instantly. Initialize comes after that
		/// because it binds tooltips using anchors that depend on which buttons are shown. The
		/// effects handler is given the current empire info last.
		/// </summary>
		public override IEnumerator OnPresentationStarted() {
			yield return base.OnPresentationStarted();
			Snapshots.GameSnapshot.PresentationDataChanged += GameSnapshot_PresentationDataChanged;
			Snapshots.ReligionSnapshot.PresentationDataChanged += ReligionSnapshot_PresentationDataChanged;
			Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CursorChange += PresentationCursorController_CursorChange;
			UpdateButtonsVisibility(true);
			Dirtyfy();
			Initialize();
			controlBannerFxHandler.OnPresentationStarted(ref Utils.GameUtils.GetCurrentEmpireInfo());
		}

		/// <summary>
		/// Mirrors OnPresentationStarted in reverse: Release runs while buttons and subscriptions
		/// still exist, then the buttons are hidden instantly, the events are unsubscribed, and
		/// base shutdown runs last.
		/// </summary>
		public override void OnPresentationShuttingDown() {
			controlBannerFxHandler.OnPresentationShuttingDown();
			Release();
			religionButton.Hide(true);
			societyButton.Hide(true);
			technologyButton.Hide(true);
			Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CursorChange -= PresentationCursorController_CursorChange;
			Snapshots.GameSnapshot.PresentationDataChanged -= GameSnapshot_PresentationDataChanged;
			Snapshots.ReligionSnapshot.PresentationDataChanged -= ReligionSnapshot_PresentationDataChanged;
			base.OnPresentationShuttingDown();
		}

		/// <summary>
		/// The base class gets the event first. An exit event is consumed here only when it
		/// actually changed the banner state.
		/// </summary>
		public override bool CatchInputEvent(ref InputEvent inputEvent) {
			if (base.CatchInputEvent(ref inputEvent)) {
				return true;
			}
			return InputEventExtension.IsExitEvent(inputEvent) && TryTransition(Action.Exit);
		}

		/// <summary>
		/// Hides every button instantly, so the next Refresh (which recomputes visibility whenever
		/// a button is hidden) evaluates them for the new empire. Any open panel is then closed
		/// through RequestNoneState.
		/// </summary>
		public override void OnLocalEmpireChange(int localEmpireIndex) {
			base.OnLocalEmpireChange(localEmpireIndex);
			religionButton.Hide(true);
			societyButton.Hide(true);
			technologyButton.Hide(true);
			RequestNoneState();
			Dirtyfy();
		}

		/// <summary>
		/// Ignores the flag; RefreshStyleTags asks the fullscreen group directly.
		/// </summary>
		void IInGameOverlayWindow.NotifyFullScreenVisible(bool anyFullscreenVisible) {
			RefreshStyleTags();
		}

		/// <summary>
		/// Requires technologies to be enabled in the scenario, then either an era index above 0 or
		/// the TechnologyUnlocked flag. In era 0 without the flag it returns false. It is static so
		/// the shortcut handlers can call it without the window.
		/// </summary>
		internal static bool CanShowTechnologyButton() {
			if (!ScenarioUtils.AreTechnologiesEnabled) {
				return false;
			}
			ref EmpireInfo empireInfo = ref Utils.GameUtils.GetCurrentEmpireInfo();
			if (Utils.GameUtils.GetEraIndex(empireInfo.EraDefinitionName) > 0) {
				return true;
			}
			if ((empireInfo.MiscFlags & EmpireMiscFlags.TechnologyUnlocked) != 0) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Needs at least one of culture propagation, ideologies or civics enabled, plus a
		/// non-empty stability definition name. After that, civics unlocked, culture unlocked or
		/// unlocked ideology axes are each enough.
		/// </summary>
		internal static bool CanShowSocietyButton() {
			if (!ScenarioUtils.IsCulturePropagationEnabled && !ScenarioUtils.AreIdeologiesEnabled && !ScenarioUtils.AreCivicsEnabled) {
				return false;
			}
			ref EmpireInfo empireInfo = ref Utils.GameUtils.GetCurrentEmpireInfo();
			if (StaticString.IsNullOrEmpty(empireInfo.EmpireStabilityDefinitionName)) {
				return false;
			}
			if ((empireInfo.MiscFlags & EmpireMiscFlags.CivicsUnlocked) != 0 || (empireInfo.MiscFlags & EmpireMiscFlags.CultureUnlocked) != 0 || empireInfo.IdeologyInfo.AreAxesUnlocked) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Needs at least one religion feature enabled, then either a religion index of 0 or more
		/// or the ReligionUnlocked flag.
		/// </summary>
		internal static bool CanShowReligionButton() {
			if (!ScenarioUtils.IsReligionPropagationEnabled && !ScenarioUtils.IsReligionCreationEnabled && !ScenarioUtils.IsReligionReformationEnabled) {
				return false;
			}
			ref EmpireInfo empireInfo = ref Utils.GameUtils.GetCurrentEmpireInfo();
			return empireInfo.ReligionIndex >= 0 || (empireInfo.MiscFlags & EmpireMiscFlags.ReligionUnlocked) != 0;
		}

		/// <summary>
		/// The style listener reloads after base loading, and Unload releases it before base
		/// unloading, in mirrored order.
		/// </summary>
		protected override void Load() {
			base.Load();
			styleTagsListener.Reload();
		}

		protected override void Unload() {
			styleTagsListener.Unload();
			base.Unload();
		}

		/// <summary>
		/// Ensures three children cloned from the sample, then takes the toggles in child order:
		/// the first is technology, the second society, the third religion. Each button subscribes
		/// to its switch and to its screen's visibility. Tutorial tags are added only if the stamp
		/// is loaded. The empire banner is a separate window, loaded on demand, whose toggle feeds
		/// the same machine.
		/// </summary>
		protected override IEnumerator PostLoad() {
			yield return base.PostLoad();
			yield return controlBannerTogglesTable.DoReserveChildren(3, controlBannerToggleSample.transform, "Item");
			int toggleIndex = 0;
			ControlBannerToggle[] toggles = controlBannerTogglesTable.GetComponentsInChildren<ControlBannerToggle>();

			technologyButton = toggles[toggleIndex++];
			technologyButton.Toggle.Switch += Technology_Switch;
			technologyTooltipTarget.Title = Utils.TextUtils.Localize("%ControlBannerTechnologyPopupTitle", false);
			technologyScreen = WindowsUtils.GetWindow<TechnologyScreen>();
			technologyScreen.VisibilityChange += TechnologyScreen_VisibilityChange;
			if (technologyButton.Stamp.IsLoaded) {
				technologyButton.Stamp.AddTag(TutorialTags.TechnologyButtonTag);
			}

			societyButton = toggles[toggleIndex++];
			societyButton.Toggle.Switch += Society_Switch;
			societyTooltipTarget.Title = Utils.TextUtils.Localize("%SocietyPopupTitle", false);
			civicsScreen = WindowsUtils.GetWindow<CivicsScreen>();
			civicsScreen.VisibilityChange += SocietyScreen_VisibilityChange;
			if (societyButton.Stamp.IsLoaded) {
				societyButton.Stamp.AddTag(TutorialTags.SocietyButtonTag);
				societyButton.SetInnerGaugeStampTag(TutorialTags.SocietyButtonTag);
			}

			religionButton = toggles[toggleIndex++];
			religionButton.Toggle.Switch += Religion_Switch;
			religionTooltipTarget.Title = Utils.TextUtils.Localize("%ControlBannerReligionPopupTitle", false);
			religionTenetsScreen = WindowsUtils.GetWindow<ReligionTenetsScreen>();
			religionTenetsScreen.VisibilityChange += ReligionScreen_VisibilityChange;
			if (religionButton.Stamp.IsLoaded) {
				religionButton.Stamp.AddTag(TutorialTags.ReligionButtonTag);
			}

			empireBanner = WindowsUtils.GetWindow<EmpireBanner>();
			empireBanner.LoadIfNecessary();
			empireBanner.Toggle.Switch += EmpireBannerToggle_Switch;
			empireTooltipTarget.Title = "%EmpireBannerTooltipTitle";
			empireScreen = WindowsUtils.GetWindow<EmpireScreen>();
			empireScreen.VisibilityChange += EmpireScreen_VisibilityChange;

			// Any children beyond the first three are hidden instantly.
			for (int count = toggles.Length; toggleIndex < count; toggleIndex++) {
				toggles[toggleIndex].Hide(true);
			}
			// The effects handler receives the three toggle buttons, but not the empire banner.
			controlBannerFxHandler.LoadUIFxs(technologyButton, societyButton, religionButton);
		}

		/// <summary>
		/// Unsubscribes from each screen's visibility and the empire toggle, and clears every
		/// reference. The null checks and null-conditional calls let this run even if PostLoad did
		/// not complete.
		/// </summary>
		protected override void PreUnload() {
			if (technologyScreen != null) {
				technologyScreen.VisibilityChange -= TechnologyScreen_VisibilityChange;
				technologyScreen = null;
			}
			technologyButton?.Hide(true);
			technologyButton = null;
			if (civicsScreen != null) {
				civicsScreen.VisibilityChange -= SocietyScreen_VisibilityChange;
				civicsScreen = null;
			}
			societyButton?.Hide(true);
			societyButton = null;
			if (religionTenetsScreen != null) {
				religionTenetsScreen.VisibilityChange -= ReligionScreen_VisibilityChange;
				religionTenetsScreen = null;
			}
			religionButton?.Hide(true);
			religionButton = null;
			if (empireBanner != null) {
				empireBanner.Toggle.Switch -= EmpireBannerToggle_Switch;
				empireBanner = null;
			}
			if (empireScreen != null) {
				empireScreen.VisibilityChange -= EmpireScreen_VisibilityChange;
				empireScreen = null;
			}
			controlBannerFxHandler.UnloadUIFxs();
			base.PreUnload();
		}

		/// <summary>
		/// Refreshes instantly when the window starts showing, so buttons appear with their final
		/// values and no animation.
		/// </summary>
		protected override void OnBeginShow(bool instant) {
			base.OnBeginShow(instant);
			Refresh(true);
		}

		/// <summary>
		/// While the UI is locked by end of turn, only the base refresh runs; button redraws and
		/// stamp tags wait.
		/// </summary>
		protected override void Refresh() {
			base.Refresh();
			if (Cyrotor.Mercury.Presentation.Presentation.PresentationUIController.IsUILockedByEndTurn) {
				return;
			}
			Refresh(false);
			RefreshStampsTags();
		}

		/// <summary>
		/// Acts as a toggle: it opens technology if that is not the state and the button is
		/// allowed, otherwise it requests None. Example: pressed in Society it switches to
		/// Technology; pressed again it closes.
		/// </summary>
		[PresentationShortcut(PresentationGameShortcut.ShortcutTechnologyPanel, "Presentation.Game.{0}")]
		private static void ShortcutTechnologyPanel() {
			ControlBanner controlBanner = WindowsUtils.GetWindow<ControlBanner>();
			if (controlBanner.State != ControlBannerState.Technology && CanShowTechnologyButton()) {
				controlBanner.RequestTechnologyState();
				return;
			}
			controlBanner.RequestNoneState();
		}

		[PresentationShortcut(PresentationGameShortcut.ShortcutSocietyPanel, "Presentation.Game.{0}")]
		private static void ShortcutSocietyPanel() {
			ControlBanner controlBanner = WindowsUtils.GetWindow<ControlBanner>();
			if (controlBanner.State != ControlBannerState.Society && CanShowSocietyButton()) {
				controlBanner.RequestSocietyState();
				return;
			}
			controlBanner.RequestNoneState();
		}

		[PresentationShortcut(PresentationGameShortcut.ShortcutReligionPanel, "Presentation.Game.{0}")]
		private static void ShortcutReligionPanel() {
			ControlBanner controlBanner = WindowsUtils.GetWindow<ControlBanner>();
			if (controlBanner.State != ControlBannerState.Religion && CanShowReligionButton()) {
				controlBanner.RequestReligionState();
				return;
			}
			controlBanner.RequestNoneState();
		}

		/// <summary>
		/// Visibility is recomputed only while at least one of the three buttons is hidden; once
		/// all are shown, it is not rechecked here.
		/// </summary>
		private void Refresh(bool instant) {
			if (!technologyButton.Shown || !societyButton.Shown || !religionButton.Shown) {
				UpdateButtonsVisibility(instant);
			}
			RefreshButtons(instant);
			controlBannerFxHandler.Refresh(ref Utils.GameUtils.GetCurrentEmpireInfo());
		}

		/// <summary>
		/// Only the technology and society buttons get help-layer taggers; the tag helper is called
		/// only if the stamp is loaded.
		/// </summary>
		private void RefreshStampsTags() {
			StampUtils.RefreshTagsIfLoaded(ref technologyButton.Stamp, TutorialTags.TechnologyButtonTag, TechnologyButton_Tagger);
			StampUtils.RefreshTagsIfLoaded(ref societyButton.Stamp, TutorialTags.SocietyButtonTag, SocietyButton_Tagger);
		}

		/// <summary>
		/// Records the count before updating so the event fires only on a real change. Anchors are
		/// reassigned because they depend on which buttons are shown.
		/// </summary>
		private void UpdateButtonsVisibility(bool instant) {
			int previousVisibleButtonsCount = VisibleButtonsCount;
			technologyButton.UpdateVisibility(CanShowTechnologyButton(), instant);
			societyButton.UpdateVisibility(CanShowSocietyButton(), instant);
			religionButton.UpdateVisibility(CanShowReligionButton(), instant);
			RefreshTooltipsVisualAnchor();
			if (VisibleButtonsCount != previousVisibleButtonsCount) {
				VisibleButtonsCountChanged?.Invoke();
			}
		}

		/// <summary>
		/// Hidden buttons are skipped. A button that is shown but not yet fully Visible is
		/// refreshed instantly, so its gauges do not animate while it is still appearing.
		/// </summary>
		private void RefreshButtons(bool instant) {
			if (technologyButton.Shown) {
				RefreshTechnologyButton(instant || technologyButton.Visibility != UIAbstractShowable.VisibilityState.Visible);
			}
			if (societyButton.Shown) {
				RefreshSocietyButton(instant || societyButton.Visibility != UIAbstractShowable.VisibilityState.Visible);
			}
			if (religionButton.Shown) {
				RefreshReligionButton(instant || religionButton.Visibility != UIAbstractShowable.VisibilityState.Visible);
			}
		}

		/// <summary>
		/// Style tags are cleared at the start and applied at the end, so each refresh rebuilds
		/// them from scratch. The two gauges go to the invested share and to invested plus this
		/// turn's gain: invested 0.4 and gain 0.15 give 0.4 and 0.55, with no clamping.
		/// </summary>
		private void RefreshTechnologyButton(bool instant) {
			technologyButton.StyleTagListeners.ClearTags(false, false);
			ref readonly TechnologyInfo technologyInfo = ref Utils.GameUtils.GetCurrentEmpireInfo().CurrentTechnologyInfo;
			technologyButton.SetIcon(Utils.DataUtils.UIMappers.ControlBanner.TechnologyPicto);
			technologyButton.SetGaugeColor(Utils.DataUtils.UIMappers.ControlBanner.TechnologyGaugeColor);
			float investedPercent = (float)technologyInfo.ResearchInvestedInPercent;
			float gainPercent = (float)technologyInfo.ResearchGainInPercent;
			technologyButton.AnimateGaugeValuesTo(investedPercent, investedPercent + gainPercent, instant);
			// Research counts as ongoing when a technology definition name is set; the gauges and
			// turn count appear only then.
			bool hasOngoingResearch = !StaticString.IsNullOrEmpty(technologyInfo.TechnologyDefinitionName);
			technologyButton.UpdateGaugesVisibility(hasOngoingResearch, hasOngoingResearch, false);
			technologyButton.UpdateWarningForegroundVisibility(false);
			if (hasOngoingResearch) {
				technologyButton.RefreshTurnCount(technologyInfo.NumberOfRemainingResearchTurn);
			} else {
				technologyButton.ClearTurnCount();
			}
			technologyButton.ClearExtraCountLabel();
			technologyButton.StyleTagListeners.ApplyTags(instant);
		}

		/// <summary>
		/// Switching any toggle off sends the shared Toggle_Off action, whichever toggle it was.
		/// </summary>
		private void Technology_Switch(IUIToggle source, bool state) {
			TryTransition(state ? Action.Toggle_Technology : Action.Toggle_Off);
		}

		/// <summary>
		/// Only the start of a show or hide animation triggers a transition; the Visible and Hidden
		/// end states are ignored, so each show or hide yields a single action.
		/// </summary>
		private void TechnologyScreen_VisibilityChange(UIAbstractShowable source, UIAbstractShowable.VisibilityState oldVisibility, UIAbstractShowable.VisibilityState newVisibility) {
			switch (newVisibility) {
			case UIAbstractShowable.VisibilityState.Showing:
				TryTransition(Action.ScreenShown_Technology);
				break;
			case UIAbstractShowable.VisibilityState.Hiding:
				TryTransition(Action.ScreenHidden_Technology);
				break;
			}
		}

		/// <summary>
		/// Gauge values are the stock divided by the civic cost, and the stock plus net income
		/// divided by the cost, clamped to 0..1; a cost of 0 or less shows a full gauge. Example:
		/// stock 30, net 10, cost 50 give 0.6 and 0.8, and turnsToAfford is ceil(20 / 10) = 2. A
		/// net of 0 or less sets turnsToAfford to int.MaxValue.
		/// </summary>
		private void RefreshSocietyButton(bool instant) {
			societyButton.StyleTagListeners.ClearTags(false, false);
			ref EmpireInfo empireInfo = ref Utils.GameUtils.GetCurrentEmpireInfo();
			FixedPoint influenceStock = empireInfo.InfluenceStock;
			FixedPoint nextInfluenceStock = empireInfo.InfluenceStock + empireInfo.InfluenceNet;
			FixedPoint enactCivicCost = empireInfo.EnactCivicInfluenceCost;
			float currentProgress = enactCivicCost > 0 ? (float)(influenceStock / enactCivicCost) : 1f;
			float nextProgress = enactCivicCost > 0 ? (float)(nextInfluenceStock / enactCivicCost) : 1f;
			int turnsToAfford = empireInfo.InfluenceNet > FixedPoint.Zero ? (int)FixedPoint.Ceiling((empireInfo.EnactCivicInfluenceCost - empireInfo.InfluenceStock) / empireInfo.InfluenceNet) : int.MaxValue;
			societyButton.AnimateGaugeValuesTo(Mathf.Clamp01(currentProgress), Mathf.Clamp01(nextProgress), instant);
			float revolutionProgress = 0f;
			int revolutionTurns = -1;
			// An ongoing revolution takes priority over everything else. The inner gauge shows 1
			// minus the progress, the warning foreground is on, and the turn count is the
			// revolution's. The inner gauge is passed false for instant even when the refresh is
			// instant.
			if (Utils.GameUtils.Society.TryComputeRevolutionData(ref empireInfo, ref revolutionProgress, ref revolutionTurns)) {
				societyButton.SetGaugeColor(Utils.DataUtils.UIMappers.ControlBanner.SocietyGaugeColorNoCivicsPoint);
				societyButton.SetIcon(Utils.DataUtils.UIMappers.ControlBanner.RevolutionPicto);
				societyButton.SetInnerGaugeColor(Utils.DataUtils.UIMappers.ControlBanner.RevolutionInnerGaugeColor);
				societyButton.UpdateGaugesVisibility(true, true, true);
				societyButton.UpdateWarningForegroundVisibility(true);
				societyButton.AnimateInnerGaugeValueTo(1f - revolutionProgress, false);
				societyButton.RefreshTurnCount(revolutionTurns);
				societyButton.ClearExtraCountLabel();
				societyButton.StyleTagListeners.AddTag(StyleAdditionalTagsIdentifiers.Revolution, false, false);
			} else {
				// Outside a revolution, the icon depends on whether civics are unlocked, and the
				// available civics count is shown only when they are.
				if ((empireInfo.MiscFlags & EmpireMiscFlags.CivicsUnlocked) != 0) {
					societyButton.SetIcon(Utils.DataUtils.UIMappers.ControlBanner.SocietyPicto);
					societyButton.SetExtraCountLabel(empireInfo.NumberOfAvailableCivics);
				} else {
					societyButton.SetIcon(Utils.DataUtils.UIMappers.ControlBanner.NoCivicPointPicto);
					societyButton.ClearExtraCountLabel();
				}
				float incomingRevolutionProgress = 0f;
				float incomingRevolutionThreshold = 0f;
				int turnsBeforeRevolution = -1;
				// An incoming revolution shows its progress on the inner gauge and counts down the
				// turns before it, instead of the turns to afford a civic.
				if (Utils.GameUtils.Society.TryComputeIncomingRevolutionData(ref empireInfo, ref incomingRevolutionProgress, ref incomingRevolutionThreshold, ref turnsBeforeRevolution)) {
					societyButton.SetGaugeColor(Utils.DataUtils.UIMappers.ControlBanner.SocietyGaugeColorNoCivicsPoint);
					societyButton.SetInnerGaugeColor(Utils.DataUtils.UIMappers.ControlBanner.RevolutionInnerGaugeColor);
					societyButton.UpdateGaugesVisibility(true, true, true);
					societyButton.UpdateWarningForegroundVisibility(false);
					societyButton.AnimateInnerGaugeValueTo(incomingRevolutionProgress, instant);
					societyButton.RefreshTurnCount(turnsBeforeRevolution);
					societyButton.StyleTagListeners.AddTag(StyleAdditionalTagsIdentifiers.RevolutionIncoming, false, false);
				} else {
					societyButton.SetGaugeColor(Utils.DataUtils.UIMappers.ControlBanner.SocietyGaugeColor);
					societyButton.UpdateGaugesVisibility(true, true, false);
					societyButton.UpdateWarningForegroundVisibility(false);
					// In the normal case a turn count appears only while the civic is
					// unaffordable; it uses turnsToAfford, which can be int.MaxValue when net
					// income is not positive.
					if (empireInfo.CanAffordEnactCivic) {
						societyButton.ClearTurnCount();
					} else {
						societyButton.RefreshTurnCount(turnsToAfford);
					}
				}
			}
			societyButton.StyleTagListeners.ApplyTags(instant);
		}

		private void Society_Switch(IUIToggle source, bool state) {
			TryTransition(state ? Action.Toggle_Society : Action.Toggle_Off);
		}

		private void SocietyScreen_VisibilityChange(UIAbstractShowable source, UIAbstractShowable.VisibilityState oldVisibility, UIAbstractShowable.VisibilityState newVisibility) {
			switch (newVisibility) {
			case UIAbstractShowable.VisibilityState.Showing:
				TryTransition(Action.ScreenShown_Society);
				break;
			case UIAbstractShowable.VisibilityState.Hiding:
				TryTransition(Action.ScreenHidden_Society);
				break;
			}
		}

		/// <summary>
		/// Has two display modes: a reformation in progress, or normal follower progress toward the
		/// next tenet. Reformation progress is 1 minus remaining over duration: duration 10 with 4
		/// turns left gives 0.6, and duration 0 gives 1. The turn count and extra label are cleared
		/// in both modes.
		/// </summary>
		private void RefreshReligionButton(bool instant) {
			religionButton.StyleTagListeners.ClearTags(false, false);
			if (Snapshots.ReligionSnapshot.PresentationData.Local.IsInReformation) {
				float reformationDuration = Snapshots.ReligionSnapshot.PresentationData.ReformationDuration;
				float reformationRemainingTurns = Snapshots.ReligionSnapshot.PresentationData.Local.ReformationRemainingTurns;
				float reformationProgress = reformationDuration != 0f ? 1f - reformationRemainingTurns / reformationDuration : 1f;
				religionButton.SetIcon(Utils.DataUtils.UIMappers.ControlBanner.ReformationPicto);
				religionButton.SetInnerGaugeColor(Utils.DataUtils.UIMappers.ControlBanner.ReformationInnerGaugeColor);
				religionButton.AnimateInnerGaugeValueTo(reformationProgress, false);
				religionButton.UpdateGaugesVisibility(false, false, true);
				religionButton.UpdateWarningForegroundVisibility(true);
			} else {
				int religionIndex = Utils.GameUtils.GetCurrentEmpireInfo().ReligionIndex;
				religionButton.UITransform.InteractiveSelf = true;
				// Starts as a read-only reference to the default info and is rebound by ref to the
				// snapshot entry only when the empire has a religion.
				ref readonly ReligionInfo religionInfo = ref ReligionInfo.Default;
				if (religionIndex >= 0) {
					religionInfo = ref Snapshots.ReligionSnapshot.PresentationData.ReligionInfo.Data[religionIndex];
				}
				int followerCount = religionInfo.FollowerCount;
				int followersThreshold = Snapshots.ReligionSnapshot.PresentationData.Local.FollowersThresholdToNextTenet;
				// A threshold of 0 or less means there is no next tenet. The gauge is then hidden,
				// and the division below is never reached.
				bool hasNextTenet = followersThreshold > 0;
				bool isReligiousLeader = religionInfo.LeaderEmpireIndex == Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
				religionButton.SetIcon(Utils.DataUtils.UIMappers.ControlBanner.ReligionPicto);
				religionButton.SetGaugeColor(isReligiousLeader ? Utils.DataUtils.UIMappers.ControlBanner.ReligionGaugeColor : Utils.DataUtils.UIMappers.ControlBanner.ReligionGaugeColorNotReligiousLeader);
				religionButton.UpdateGaugesVisibility(hasNextTenet, false, false);
				religionButton.UpdateWarningForegroundVisibility(false);
				if (hasNextTenet) {
					// Example: 30 followers against a threshold of 50 gives 0.6; the second gauge
					// value is fixed at 0.
					religionButton.AnimateGaugeValuesTo(Mathf.Clamp01((float)followerCount / followersThreshold), 0f, instant);
				}
			}
			religionButton.ClearTurnCount();
			religionButton.ClearExtraCountLabel();
			religionButton.StyleTagListeners.ApplyTags(instant);
		}

		private void Religion_Switch(IUIToggle source, bool state) {
			TryTransition(state ? Action.Toggle_Religion : Action.Toggle_Off);
		}

		/// <summary>
		/// Does nothing until loaded. While shown, this window is marked dirty for a redraw. While
		/// hidden, the windows service is marked dirty only when the religion button is hidden but
		/// now allowed.
		/// </summary>
		private void ReligionSnapshot_PresentationDataChanged() {
			if (LoadingState != LoadingState.Loaded) {
				return;
			}
			if (Shown) {
				Dirtyfy();
				return;
			}
			if (!religionButton.Shown && CanShowReligionButton()) {
				WindowsUtils.WindowsService.Dirtyfy();
			}
		}

		private void ReligionScreen_VisibilityChange(UIAbstractShowable source, UIAbstractShowable.VisibilityState oldVisibility, UIAbstractShowable.VisibilityState newVisibility) {
			switch (newVisibility) {
			case UIAbstractShowable.VisibilityState.Showing:
				TryTransition(Action.ScreenShown_Religion);
				break;
			case UIAbstractShowable.VisibilityState.Hiding:
				TryTransition(Action.ScreenHidden_Religion);
				break;
			}
		}

		/// <summary>
		/// After the transition, reports the click on the empire toggle's stamp to the tutorial
		/// controller.
		/// </summary>
		private void EmpireBannerToggle_Switch(IUIToggle source, bool state) {
			TryTransition(state ? Action.Toggle_Empire : Action.Toggle_Off);
			Cyrotor.Mercury.Presentation.Presentation.PresentationTutorialController.OnUIComponentInteraction(ref empireBanner.Toggle.Stamp);
		}

		/// <summary>
		/// Uses the same Showing and Hiding mapping as the other screen handlers, written as two
		/// checks.
		/// </summary>
		private void EmpireScreen_VisibilityChange(UIAbstractShowable source, UIAbstractShowable.VisibilityState oldVisibility, UIAbstractShowable.VisibilityState newVisibility) {
			if (newVisibility == UIAbstractShowable.VisibilityState.Hiding) {
				TryTransition(Action.ScreenHidden_Empire);
				return;
			}
			if (newVisibility == UIAbstractShowable.VisibilityState.Showing) {
				TryTransition(Action.ScreenShown_Empire);
			}
		}

		/// <summary>
		/// Packs the anchors among shown buttons from the first slot on. At most three buttons
		/// exist, so the index never goes past the last entry.
		/// </summary>
		private void RefreshTooltipsVisualAnchor() {
			int anchorIndex = 0;
			if (technologyButton.Shown) {
				technologyButton.Tooltip.VisualAnchorPosition = tooltipVisualAnchors[anchorIndex++];
			}
			if (societyButton.Shown) {
				societyButton.Tooltip.VisualAnchorPosition = tooltipVisualAnchors[anchorIndex++];
			}
			if (religionButton.Shown) {
				religionButton.Tooltip.VisualAnchorPosition = tooltipVisualAnchors[anchorIndex++];
			}
		}

		/// <summary>
		/// Run on entering None. Anchors are refreshed first, and the empire tooltip is bound
		/// through the empire banner's own toggle tooltip.
		/// </summary>
		private void BindAllTooltips() {
			RefreshTooltipsVisualAnchor();
			religionButton.Tooltip.Bind(religionTooltipClass, religionTooltipTarget, null);
			societyButton.Tooltip.Bind(societyTooltipClass, societyTooltipTarget, null);
			technologyButton.Tooltip.Bind(technologyTooltipClass, technologyTooltipTarget, null);
			empireBanner.ToggleTooltip.Bind(empireTooltipClass, empireTooltipTarget, null);
		}

		/// <summary>
		/// Run on leaving None, so banner tooltips stay unbound while any panel state is active.
		/// </summary>
		private void UnbindAllTooltips() {
			religionButton.Tooltip.Unbind(true);
			societyButton.Tooltip.Unbind(true);
			technologyButton.Tooltip.Unbind(true);
			empireBanner.ToggleTooltip.Unbind(true);
		}

		/// <summary>
		/// Rebuilds the banner's own style tags. A missing fullscreen group counts as no fullscreen
		/// open. The None tag reads currentState directly rather than State, so it ignores whether
		/// the window is hidden.
		/// </summary>
		private void RefreshStyleTags() {
			styleTagsListener.ClearTags(false, false);
			if (WindowsManager.Instance.GetWindowsGroup<InGameFullscreenGroup>()?.AnyInGameFullScreenOpened ?? false) {
				styleTagsListener.AddTag(StyleAdditionalTagsIdentifiers.OverFullscreen, false, false);
			}
			if (currentState == ControlBannerState.None) {
				styleTagsListener.AddTag(StyleTags.None, false, false);
			}
			styleTagsListener.ApplyTags(false);
		}

		/// <summary>
		/// Always returns true; it only chooses between the ongoing-research and no-research tags,
		/// based on the current technology name.
		/// </summary>
		private bool TechnologyButton_Tagger(out StaticString tag) {
			ref readonly TechnologyInfo technologyInfo = ref Utils.GameUtils.GetCurrentEmpireInfo().CurrentTechnologyInfo;
			tag = technologyInfo.TechnologyDefinitionName != StaticString.Empty ? HelpLayerTags.OngoingResearchTag : HelpLayerTags.NoOngoingResearchTag;
			return true;
		}

		/// <summary>
		/// Checks in order: revolution in progress, revolution incoming, otherwise no revolution.
		/// It always returns true with one of the three tags.
		/// </summary>
		private bool SocietyButton_Tagger(out StaticString tag) {
			ref EmpireInfo empireInfo = ref Utils.GameUtils.GetCurrentEmpireInfo();
			if (empireInfo.IsInRevolution) {
				tag = HelpLayerTags.OngoingRevolutionTag;
			} else {
				float incomingRevolutionProgress = 0f;
				float incomingRevolutionThreshold = 0f;
				int turnsBeforeRevolution = -1;
				if (Utils.GameUtils.Society.TryComputeIncomingRevolutionData(ref empireInfo, ref incomingRevolutionProgress, ref incomingRevolutionThreshold, ref turnsBeforeRevolution)) {
					tag = HelpLayerTags.RevolutionSoonTag;
				} else {
					tag = HelpLayerTags.NoRevolutionTag;
				}
			}
			return true;
		}

		/// <summary>
		/// Maps the cursor's class to one cursor action, testing religion, society, diplomatic and
		/// default cursors in that order. Any other cursor type becomes Cursor_Other. Initialize
		/// also calls this with the current cursor.
		/// </summary>
		private void PresentationCursorController_CursorChange(Cyrotor.Mercury.Presentation.Cursor cursor) {
			Action action = Action.None;
			if (cursor is ReligionCursor) {
				action = Action.Cursor_Religion;
			} else if (cursor is BaseSocietyCursor) {
				action = Action.Cursor_Society;
			} else if (cursor is BaseDiplomaticCursor) {
				action = Action.Cursor_Diplomacy;
			} else if (cursor is DefaultCursor) {
				action = Action.Cursor_Default;
			} else {
				action = Action.Cursor_Other;
			}
			TryTransition(action);
		}

		/// <summary>
		/// Same pattern as the religion handler, but while hidden it checks all buttons through
		/// ShouldBeShown.
		/// </summary>
		private void GameSnapshot_PresentationDataChanged() {
			if (LoadingState != LoadingState.Loaded) {
				return;
			}
			if (Shown) {
				Dirtyfy();
				return;
			}
			if (ShouldBeShown()) {
				WindowsUtils.WindowsService.Dirtyfy();
			}
		}

		/// <summary>
		/// Tag that RefreshStyleTags adds while the machine is in None.
		/// </summary>
		private static class StyleTags {
			public static readonly StaticString None = new StaticString("None");
		}

		/// <summary>
		/// Minimal title holder bound as each banner tooltip's target.
		/// </summary>
		private class TooltipTarget : ITitleProvider {
			public string Title { get; set; }
		}

		/// <summary>
		/// Inputs of the state machine. Numeric order matters, because Leave(Diplomacy) treats
		/// values 8 to 12 as the cursor actions. Initialize and Release are passed straight to
		/// Enter and Leave and never go through ComputeNextState.
		/// </summary>
		private enum Action {
			None = 0,
			Initialize = 1,
			Release = 2,
			Request_None = 3,
			Request_Technology = 4,
			Request_Society = 5,
			Request_Religion = 6,
			Exit = 7,
			Cursor_Diplomacy = 8,
			Cursor_Religion = 9,
			Cursor_Society = 10,
			Cursor_Default = 11,
			Cursor_Other = 12,
			Toggle_Technology = 13,
			Toggle_Religion = 14,
			Toggle_Society = 15,
			Toggle_Empire = 16,
			Toggle_Off = 17,
			ScreenShown_Technology = 18,
			ScreenHidden_Technology = 19,
			ScreenShown_Religion = 20,
			ScreenHidden_Religion = 21,
			ScreenShown_Society = 22,
			ScreenHidden_Society = 23,
			ScreenShown_Empire = 24,
			ScreenHidden_Empire = 25,
		}

		/// <summary>
		/// Diplomacy has no button or screen here; it is reached only from a diplomatic cursor
		/// change.
		/// </summary>
		public enum ControlBannerState {
			None = 0,
			Technology = 1,
			Society = 2,
			Religion = 3,
			Empire = 4,
			Diplomacy = 5,
		}
	}
}

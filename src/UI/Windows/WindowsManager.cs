/*
 * Central window service. It builds the WindowsSharedData snapshot the groups work from, handles
 * the exit-window and rename input actions, and drives the UI side of presentation start-up and
 * shutdown. OnGameStarted locks the loading screen until the presentation reports Started.
 * OnPresentationStarted then subscribes to presentation events and starts DoOnPresentationStarted,
 * which steps every group and game window through OnPresentationStarted within a per-frame time
 * budget and only then sets hasUiPresentationStarted. Shutdown cancels a start-up still running
 * and removes those subscriptions. Loading-screen, snapshot, cursor, empire, end-turn and god-mode
 * changes all end in Dirtyfy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cyrotor.Framework;
using Cyrotor.Framework.Input;
using Cyrotor.Framework.Runtime;
using Cyrotor.Framework.Session;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Windows
{
	public class WindowsManager : UIWindowsManager<WindowsGroup, WindowsSharedData>, IWindowsService
	{
		#region public

		public Action RenameSelectedHandle;

		#endregion

		#region Private fields
		/// <summary>
		/// Cached by Instance after a successful FindObjectOfType lookup; a null result is looked
		/// up again on the next access.
		/// </summary>
		private static WindowsManager instance;

		/// <summary>
		/// Single snapshot reused by every CreateSharedData call. The property getters below read
		/// it and return false until it exists.
		/// </summary>
		private WindowsSharedData sharedData;

		private bool hasPresentationStarted;
		private bool hasUiPresentationStarted;
		/// <summary>
		/// Set by the rename action and consumed in LateUpdate, so the handler runs at most once
		/// per frame however many times the action fires.
		/// </summary>
		private bool triggerRenameAction;

		/// <summary>
		/// Coroutine for OnPresentationStarted.
		/// </summary>
		private UnityCoroutine onPresentationStartedCoroutine;

		/// <summary>
		/// Budgeted coroutine to call OnPresentationStarted on all UI elements.
		/// </summary>
		private Coroutine onInternalPresentationStartedBudgetedCoroutine;

		/// <summary>
		/// Every GameWindow found in any group during a PostLoad with criticity 1. Presentation,
		/// cursor, empire and end-turn events are fanned out to this list.
		/// </summary>
		private List<GameWindow> allGameWindows = new List<GameWindow>();

		private MessageModalWindow messageModalWindow;

		/// <summary>
		/// Zero marks an unsubscribed action. PostLoad checks for it before subscribing, so a
		/// repeated PostLoad doesn't subscribe twice.
		/// </summary>
		private ActionSubscriptionID exitWindowActionId = ActionSubscriptionID.Zero;
		private ActionSubscriptionID renameSelectedActionId = ActionSubscriptionID.Zero;

		private IKeyboardService keyboardService;
		#endregion

		#region Public properties

		public static WindowsManager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = FindObjectOfType<WindowsManager>();
				}

				return instance;
			}
		}

		public bool IgnoreLoadingBudget { get; set; }

		public bool AnyInGameFullScreenOpened
		{
			get
			{
				return this.sharedData?.AnyInGameFullScreenOpened ?? false;
			}
		}

		public bool IsGamePaused
		{
			get
			{
				return this.sharedData?.IsGamePaused ?? false;
			}
		}

		public bool IsHelpLayerScreenOpened
		{
			get
			{
				return this.sharedData?.IsHelpLayerScreenOpened ?? false;
			}
		}
		#endregion

		#region Overrides

		public override bool CatchInputEvent(ref InputEvent inputEvent)
		{
			if (base.CatchInputEvent(ref inputEvent))
			{
				return true;
			}

			// Escape only toggles the pause menu when the base handler didn't consume the event
			// and the runtime is in its in-game state. The event is then reported as caught.
			if (this.RuntimeService != null && this.RuntimeService.Runtime != null && this.RuntimeService.Runtime.FiniteStateMachine.CurrentState is RuntimeState_InGame)
			{
				if (inputEvent.IsEscapeKey())
				{
					PauseMenuModalWindow escapeMenuWindow = WindowsUtils.GetWindow<PauseMenuModalWindow>();
					WindowsUtils.UpdateWindowVisibility(escapeMenuWindow, !escapeMenuWindow.Shown);
					return true;
				}
			}

			return false;
		}

		public T GetWindowsGroup<T>() where T : WindowsGroup
		{
			int groupsCount = this.groupsStack.Count;
			for (int i = 0; i < groupsCount; ++i)
			{
				// The first group in stack order that is a T wins. When none matches, an error is
				// logged and null is returned.
				if (this.groupsStack[i] is T casted)
				{
					return casted;
				}
			}

			Cyrotor.UI.Diagnostics.LogError("Could not find WindowsGroup '{0}'.", typeof(T));
			return null;
		}
		#endregion

		#region Private methods

		protected override WindowsSharedData CreateSharedData()
		{
			// The same instance is reset and refilled each time, so a caller holding an earlier
			// result sees it change.
			if (this.sharedData == null)
			{
				this.sharedData = new WindowsSharedData();
			}

			this.sharedData.Reset();

			if (this.RuntimeService == null || this.RuntimeService.Runtime == null)
			{
				this.sharedData.CurrentGameState = WindowsSharedData.GameState.Invalid;
			}
			else if (this.RuntimeService.Runtime.FiniteStateMachine.CurrentState is RuntimeState_OutGame)
			{
				this.sharedData.CurrentGameState = WindowsSharedData.GameState.OutGame;
			}
			else if (this.RuntimeService.Runtime.FiniteStateMachine.CurrentState is RuntimeState_Staging)
			{
				// Staging under a visible loading screen is reported as Loading rather than
				// Staging, so IsChatAllowed keeps chat off until the loading screen is gone.
				if (LoadingScreen.Visible)
				{
					this.sharedData.CurrentGameState = WindowsSharedData.GameState.Loading;
				}
				else
				{
					this.sharedData.CurrentGameState = WindowsSharedData.GameState.Staging;
				}
			}
			else if (this.RuntimeService.Runtime.FiniteStateMachine.CurrentState is RuntimeState_InGame)
			{
				this.sharedData.CurrentGameState = WindowsSharedData.GameState.InGame;
			}
			else
			{
				this.sharedData.CurrentGameState = WindowsSharedData.GameState.Invalid;
			}

			this.sharedData.HasPresentationStarted = this.hasPresentationStarted;
			this.sharedData.HasUIPresentationStarted = this.hasUiPresentationStarted;
			this.sharedData.CurrentCursor = Presentation.Presentation.PresentationCursorController == null ? null : Presentation.Presentation.PresentationCursorController.CurrentCursor;

			// Groups write in stack order, so a later group can overwrite a flag an earlier one
			// set.
			if (this.groupsStack != null)
			{
				for (int i = 0; i < this.groupsStack.Count; ++i)
				{
					this.groupsStack[i].FillSharedData(ref this.sharedData);
				}
			}

			return this.sharedData;
		}

		protected override void PostLoad(int criticity)
		{
			LoadingScreen.VisibilityChanged += this.LoadingScreen_VisibilityChanged;

			base.PostLoad(criticity);

			global::Cyrotor.Framework.Input.IActionMappingService actionMappingService = Cyrotor.Framework.Services.GetService<global::Cyrotor.Framework.Input.IActionMappingService>();
			if (actionMappingService != null)
			{
				if (this.exitWindowActionId == ActionSubscriptionID.Zero)
				{
					this.exitWindowActionId = actionMappingService.Subscribe(this.ExitWindow, new StaticString("Presentation.Generic.ExitWindow"), ActionState.Ended);
				}
				if(this.renameSelectedActionId == ActionSubscriptionID.Zero)
				{
					this.renameSelectedActionId = actionMappingService.Subscribe(this.RenameSelected, new StaticString("Presentation.UI.RenameSelected"), ActionState.Ended);
				}
			}

			this.keyboardService = Framework.Services.GetService<IKeyboardService>();

			// Only a pass with criticity 1 hooks presentation changes and appends the game windows
			// to allGameWindows, which PreUnload clears.
			if (criticity == 1)
			{
				Presentation.Presentation.PresentationChange += this.Presentation_PresentationChange;
				this.BuildListOfGameWindows();
			}

			this.messageModalWindow = WindowsUtils.GetWindow<MessageModalWindow>();
		}

		protected override void PreUnload()
		{
			LoadingScreen.VisibilityChanged -= this.LoadingScreen_VisibilityChanged;

			// The shutdown hooks run here if the presentation is still up, so windows get
			// OnPresentationShuttingDown even when no ShuttingDown event arrived first.
			if (this.hasPresentationStarted)
			{
				this.OnPresentationShuttingDown();
			}

			this.allGameWindows.Clear();

			Presentation.Presentation.PresentationChange -= this.Presentation_PresentationChange;

			Framework.Services.GetService<IActionMappingService>();
			this.exitWindowActionId.Unsubscribe();
			this.renameSelectedActionId.Unsubscribe();

			this.keyboardService = null;
			this.messageModalWindow = null;

			base.PreUnload();
		}

		protected override IEnumerator OnGameStarted()
		{
			// Released in OnPresentationStarted, so the loading screen stays up from game start
			// until the presentation reports Started. The string key must match in both calls.
			LoadingScreen.Lock("ui-wait-for-presentation");

			yield return base.OnGameStarted();
		}

		protected override void OnRuntimeStateChanged(FiniteState newState)
		{
			base.OnRuntimeStateChanged(newState);
			this.RefreshWindowsGroups();
		}

		private void BuildListOfGameWindows()
		{
			for (int groupIndex = 0; groupIndex < this.groupsStack.Count; ++groupIndex)
			{
				WindowsGroup windowGroup = this.groupsStack[groupIndex];
				for (int windowIndex = 0; windowIndex < windowGroup.Length; ++windowIndex)
				{
					if (windowGroup.GetWindow(windowIndex) is GameWindow gameWindow)
					{
						this.allGameWindows.Add(gameWindow);
					}
				}
			}
		}

		private void Presentation_PresentationChange(PresentationChangeEventArgs e)
		{
			if (e.Action == PresentationChangeAction.Started)
			{
				this.OnPresentationStarted();
			}
			else if (e.Action == PresentationChangeAction.ShuttingDown)
			{
				this.OnPresentationShuttingDown();
			}
		}

		private void OnPresentationStarted()
		{
			LoadingScreen.Unlock("ui-wait-for-presentation");

			GodMode.Toggled += this.GodMode_Enabled;

			Presentation.Presentation.PresentationCursorController.CursorChange += this.PresentationCursorController_CursorChange;

			Presentation.Presentation.PresentationUIController.LocalEmpireChange += this.PresentationUIController_LocalEmpireChange;
			Presentation.Presentation.PresentationUIController.UILockedByEndTurnChange += this.PresentationUIController_UILockedByEndTurnChange;

			Snapshots.GameSnapshot.PresentationDataChanged += this.GameSnapshot_PresentationDataChanged;

			this.hasPresentationStarted = true;
			// The UI part counts as started only once DoOnPresentationStarted finishes, even
			// though the presentation itself has started.
			this.hasUiPresentationStarted = false;

			this.onPresentationStartedCoroutine = UnityCoroutine.StartCoroutine(this, this.DoOnPresentationStarted, this.OnPresentationStartedCoroutineException);
		}

		private void OnPresentationShuttingDown()
		{
			// A start-up still in progress is stopped here. The high priority and the
			// loading-screen lock it would have released at its end are released here instead.
			this.onInternalPresentationStartedBudgetedCoroutine = null;
			if (this.onPresentationStartedCoroutine != null)
			{
				this.StopCoroutine(this.onPresentationStartedCoroutine.Coroutine);
				this.onPresentationStartedCoroutine = null;
				UIBehaviourAsynchronousLoader.SetHighPriority(false);
				LoadingScreen.Unlock("ui-onpresentationstarted");
			}

			// Shutdown notifies game windows, then the message modal, then groups, whereas
			// start-up runs groups first.
			int windowsCount = this.allGameWindows.Count;
			for (int i = 0; i < windowsCount; ++i)
			{
				this.allGameWindows[i].OnPresentationShuttingDown();
			}

			this.messageModalWindow.OnPresentationShuttingDown();

			int groupsCount = this.groupsStack.Count;
			for (int i = 0; i < groupsCount; i++)
			{
				this.groupsStack[i].OnPresentationShuttingDown();
			}

			this.hasUiPresentationStarted = false;
			this.hasPresentationStarted = false;

			Snapshots.GameSnapshot.PresentationDataChanged -= this.GameSnapshot_PresentationDataChanged;

			Presentation.Presentation.PresentationCursorController.CursorChange -= this.PresentationCursorController_CursorChange;

			Presentation.Presentation.PresentationUIController.LocalEmpireChange -= this.PresentationUIController_LocalEmpireChange;
			Presentation.Presentation.PresentationUIController.UILockedByEndTurnChange -= this.PresentationUIController_UILockedByEndTurnChange;

			GodMode.Toggled -= this.GodMode_Enabled;
		}

		private void ExitWindow(ActionDefinition actionDefinition, ActionState actionState)
		{
			// Ignore keyboard events when a field is being edited
			if (this.keyboardService?.HasAcquiredKeyboard() ?? false)
			{
				return;
			}

			// Dispatch escape event
			InputEvent inputEvent = new InputEvent(InputEvent.EventType.KeyUp, KeyCode.Escape, 0);
			// The synthesized Escape goes through the same base handling and in-game pause-menu
			// toggle as a real Escape key.
			this.CatchInputEvent(ref inputEvent);
		}

		private void RenameSelected(ActionDefinition actionDefinition, ActionState actionState)
		{
			this.triggerRenameAction = true;
		}

		private IEnumerator DoOnPresentationStarted()
		{
			// Held until the loop below has stepped every group and window, which keeps the
			// loading screen up during UI start-up.
			LoadingScreen.Lock("ui-onpresentationstarted");

			UIBehaviourAsynchronousLoader.SetHighPriority(true);

			float progress = 0.0f;

			Cyrotor.UI.Diagnostics.Log("Start calling OnPresentationStarted on in-game windows.");

			double totalMilliseconds = 0.0;
			this.onInternalPresentationStartedBudgetedCoroutine = Coroutine.StartCoroutine(this.DoInternalOnPresentationStarted, this.OnPresentationStartedCoroutineException);
			Stopwatch stopWatch = default(Stopwatch);
			stopWatch.Start();
			// Runs the inner coroutine one step at a time. It yields a frame once a slice exceeds
			// UIBehaviourAsynchronousLoader.CurrentBudget milliseconds, or after every unfinished
			// step when IgnoreLoadingBudget is true. For example, with a 10 ms budget and 4 ms
			// steps, the third step brings the slice to 12 ms, so the frame yields after three
			// steps.
			while (this.onInternalPresentationStartedBudgetedCoroutine != null && !this.onInternalPresentationStartedBudgetedCoroutine.IsFinished)
			{
				this.onInternalPresentationStartedBudgetedCoroutine.Run();

				if (this.onInternalPresentationStartedBudgetedCoroutine.IsFinished)
				{
					totalMilliseconds += stopWatch.ElapsedMilliseconds;
					break;
				}

				if (stopWatch.ElapsedMilliseconds > UIBehaviourAsynchronousLoader.CurrentBudget || this.IgnoreLoadingBudget)
				{
					totalMilliseconds += stopWatch.ElapsedMilliseconds;

					// Progress rises by 0.01 per yielded frame and stops near 1.0 after about a
					// hundred yields, however long start-up actually takes.
					if (progress < 1.0f)
					{
						progress += 0.01f;
						LoadingScreen.SetProgress("UI.OnPresentationStarted", progress);
					}

					yield return null;

					stopWatch.Start();
				}
			}

			Cyrotor.UI.Diagnostics.Log("Finished calling OnPresentationStarted on in-game windows in {0:0.0} seconds.", totalMilliseconds / 1000.0);

			// Cleared before the lock is released, so a later shutdown doesn't try to stop a
			// finished coroutine or unlock again.
			this.onPresentationStartedCoroutine = null;

			UIBehaviourAsynchronousLoader.SetHighPriority(false);

			Presentation.Presentation.PresentationStartupController.SetPresentationStartupFlag(PresentationStartupController.PresentationStartupFlags.UI);

			LoadingScreen.Unlock("ui-onpresentationstarted");

			// Set last, so CreateSharedData reports the UI as started only once every group and
			// game window has run its start-up.
			this.hasUiPresentationStarted = true;
		}

		private IEnumerator DoInternalOnPresentationStarted()
		{
			// Groups first, then game windows, then the message modal. Each returned enumerator is
			// yielded to the budgeted Coroutine rather than run here.
			int groupsCount = this.groupsStack.Count;
			for (int i = 0; i < groupsCount; ++i)
			{
				yield return this.groupsStack[i].OnPresentationStarted();
			}

			int windowsCount = this.allGameWindows.Count;
			for (int i = 0; i < windowsCount; ++i)
			{
				yield return this.allGameWindows[i].OnPresentationStarted();
			}

			this.messageModalWindow.OnPresentationStarted();
		}

		private void LoadingScreen_VisibilityChanged(bool visible)
		{
			this.Dirtyfy();
		}

		private void GameSnapshot_PresentationDataChanged()
		{
			this.Dirtyfy();
		}

		private void PresentationCursorController_CursorChange(Presentation.Cursor cursor)
		{
			int groupsCount = this.groupsStack.Count;
			for (int i = 0; i < groupsCount; i++)
			{
				this.groupsStack[i].OnCursorChange(cursor);
			}

			int windowsCount = this.allGameWindows.Count;
			for (int i = 0; i < windowsCount; i++)
			{
				this.allGameWindows[i].OnCursorChange(cursor);
			}

			this.Dirtyfy();
		}

		private void PresentationUIController_LocalEmpireChange(int localEmpireIndex)
		{
			int groupsCount = this.groupsStack.Count;
			for (int i = 0; i < groupsCount; i++)
			{
				this.groupsStack[i].OnLocalEmpireChange(localEmpireIndex);
			}

			int windowsCount = this.allGameWindows.Count;
			for (int i = 0; i < windowsCount; i++)
			{
				this.allGameWindows[i].OnLocalEmpireChange(localEmpireIndex);
			}

			this.Dirtyfy();
		}

		private void PresentationUIController_UILockedByEndTurnChange(bool isUILockedByEndTurn)
		{
			// Only game windows receive the end-turn lock change, since WindowsGroup has no hook
			// for it.
			int windowsCount = this.allGameWindows.Count;
			for (int i = 0; i < windowsCount; i++)
			{
				this.allGameWindows[i].OnUILockedByEndTurnChange(isUILockedByEndTurn);
			}

			this.Dirtyfy();
		}

		private void OnPresentationStartedCoroutineException(object sender, CoroutineExceptionEventArgs args)
		{
			Cyrotor.UI.Diagnostics.LogException(args.Exception);
			// With the reference cleared, OnPresentationShuttingDown no longer stops this
			// coroutine.
			this.onPresentationStartedCoroutine = null;
			return;
		}

		private void GodMode_Enabled(bool value)
		{
			this.Dirtyfy();
		}

		private void LateUpdate()
		{
			// Deferred to LateUpdate. The flag is cleared after the invoke, and with no handler
			// attached it is simply cleared.
			if (this.triggerRenameAction)
			{
				this.RenameSelectedHandle?.Invoke();
				triggerRenameAction = false;
			}
		}
		#endregion
	}
}

/*
 * Runs the in-game pause menu as a small state machine in which each side panel (save, load,
 * settings, game options, state share, resign) is a state, and at most one is open at a time.
 * Button clicks, toggle switches, exit input and the visibility changes of the child screens are
 * all turned into Actions and passed to InjectAction. InjectAction computes the next state and,
 * when it differs, calls Leave on the old state and then Enter on the new one. Child windows and
 * event handlers are wired in PostLoad and removed in PreUnload. Showing the window creates an
 * input filter and refreshes the seed, state-share and resign controls; hiding it drops back to
 * None and destroys the filter.
 */
using System;
using System.Collections;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.DigitalDistribution;
using Cyrotor.Framework.Localization;
using Cyrotor.Framework.Runtime;
using Cyrotor.Framework.Session;
using Cyrotor.Mercury.Audio;
using Cyrotor.Mercury.Input;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	public class PauseMenuModalWindow : UIWindow
	{
		/// <summary>
		/// Inputs to the state machine. The _On, Shown and click actions pick a state whatever the
		/// current one is, while _Off and Hidden actions return to None only when they belong to
		/// the current state.
		/// </summary>
		private enum Actions
		{
			None,
			ScreenShown,
			ScreenHidden,
			Exit,
			SaveToggleSwitch_On,
			SaveToggleSwitch_Off,
			SaveScreenShown,
			LoadToggleSwitch_On,
			LoadToggleSwitch_Off,
			LoadScreenShown,
			LoadSavesScreenHidden,
			SettingsButton_Click,
			SettingsScreenShown,
			SettingsScreenHidden,
			GameOptionsSwitch_On,
			GameOptionsSwitch_Off,
			GameOptionsWindowShown,
			GameOptionsWindowHidden,
			StateShareSwitch_On,
			StateShareSwitch_Off,
			StateShareScreenShown,
			StateShareScreenHidden,
			ResignSwitch_On,
			ResignSwitch_Off
		}

		/// <summary>
		/// None means no side panel is open; every other value stands for one open panel and its
		/// toggle.
		/// </summary>
		private enum States
		{
			None,
			Save,
			Load,
			Settings,
			GameOptions,
			StateShare,
			Resign
		}

		/// <summary>
		/// Changed only inside TryTransition, between Leave and Enter.
		/// </summary>
		private States currentState;

		private Actions currentStateCause;

		/// <summary>
		/// True only while TryTransition runs Leave and Enter. Any action raised during that time,
		/// for example by a toggle or screen those methods change, is dropped by InjectAction.
		/// </summary>
		private bool isTransitioning;

		[SerializeField]
		private UIShowable leftContentShowable;

		[SerializeField]
		private UILabel versionLabel;

		[SerializeField]
		private TimeClockPanel timeClockPanel;

		[Header("Main Controls")]
		[SerializeField]
		private UITransform buttonsGroup;

		[SerializeField]
		private UIButton resumeButton;

		[SerializeField]
		private UIToggle saveToggle;

		[SerializeField]
		private UIToggle loadToggle;

		[SerializeField]
		private UIButton settingsButton;

		[SerializeField]
		private UIToggle gameOptionsToggle;

		[SerializeField]
		private UIToggle stateShareToggle;

		[SerializeField]
		private UIShowable resignShowable;

		[SerializeField]
		private UIToggle resignToggle;

		[SerializeField]
		private UIButton concedeDefeatButton;

		[SerializeField]
		private UIButton aiControlButton;

		[Header("Exit Controls")]
		[SerializeField]
		private UIButton quitToMainMenuButton;

		[SerializeField]
		private UIButton exitToDesktopButton;

		[Header("Seed")]
		[SerializeField]
		private UILabel seedLabel;

		[SerializeField]
		private UIButton copySeedToClipboardButton;

		private LoadSavesScreen loadSavesScreen;

		private StateShareScreen stateShareScreen;

		private SystemSettingsScreen systemSettingsScreen;

		private InGameOptionsWindow inGameOptionsWindow;

		private IInputFilterService inputFilterService;

		/// <summary>
		/// Holds -1 whenever no filter exists. It is set in OnBeginShow and reset in OnBeginHide.
		/// </summary>
		private int inputFilterHandle = -1;

		/// <summary>
		/// The seed text read by RefreshSeed, kept for the clipboard button. It stays empty until
		/// the window is first shown.
		/// </summary>
		private string seed = string.Empty;

		/// <summary>
		/// Returns true only when ActOn handled the action; a state change returns false. For
		/// example, Exit with Resign open moves to None, so ActOn is skipped and the result is
		/// false. A second Exit, now in None, hides the window and returns true.
		/// </summary>
		private bool InjectAction(Actions action)
		{
			if (isTransitioning)
			{
				return false;
			}
			return !TryTransition(action) && ActOn(action);
		}

		/// <summary>
		/// Returns false with no side effects when the state would not change, as with
		/// SaveToggleSwitch_On while already in Save. Leave sees the old state, and Enter runs only
		/// after the new state and its cause are stored.
		/// </summary>
		private bool TryTransition(Actions action)
		{
			States states = ComputeNextState(action);
			if (states == currentState)
			{
				return false;
			}
			isTransitioning = true;
			Leave(currentState, action);
			currentState = states;
			currentStateCause = action;
			Enter(currentState, action);
			isTransitioning = false;
			return true;
		}

		/// <summary>
		/// Opening actions win from any state. For example, LoadToggleSwitch_On while in Save
		/// yields Load, and Leave(Save) then runs first. Closing actions count only for their own
		/// state: in Load, GameOptionsWindowHidden keeps Load.
		/// </summary>
		private States ComputeNextState(Actions action)
		{
			switch (action)
			{
			case Actions.ScreenShown:
			case Actions.ScreenHidden:
				return States.None;
			case Actions.SaveToggleSwitch_On:
			case Actions.SaveScreenShown:
				return States.Save;
			case Actions.LoadToggleSwitch_On:
			case Actions.LoadScreenShown:
				return States.Load;
			case Actions.SettingsButton_Click:
			case Actions.SettingsScreenShown:
				return States.Settings;
			case Actions.GameOptionsSwitch_On:
			case Actions.GameOptionsWindowShown:
				return States.GameOptions;
			case Actions.StateShareSwitch_On:
			case Actions.StateShareScreenShown:
				return States.StateShare;
			case Actions.ResignSwitch_On:
				return States.Resign;
			default:
				{
					// Any action not matched below, such as Exit outside Resign, leaves the state
					// unchanged.
					switch (currentState)
					{
					case States.Save:
						// LoadSavesScreenHidden closes both Save and Load, because the two states
						// share one screen.
						if (action == Actions.SaveToggleSwitch_Off || action == Actions.LoadSavesScreenHidden)
						{
							return States.None;
						}
						break;
					case States.Load:
						if (action == Actions.LoadToggleSwitch_Off || action == Actions.LoadSavesScreenHidden)
						{
							return States.None;
						}
						break;
					case States.Settings:
						if (action == Actions.SettingsScreenHidden)
						{
							return States.None;
						}
						break;
					case States.GameOptions:
						if (action == Actions.GameOptionsSwitch_Off || action == Actions.GameOptionsWindowHidden)
						{
							return States.None;
						}
						break;
					case States.StateShare:
						if (action == Actions.StateShareSwitch_Off || action == Actions.StateShareScreenHidden)
						{
							return States.None;
						}
						break;
					case States.Resign:
						// In Resign, Exit closes only the resign panel and not the pause menu.
						if (action == Actions.Exit || action == Actions.ResignSwitch_Off)
						{
							return States.None;
						}
						break;
					}
					return currentState;
				}
			}
		}

		/// <summary>
		/// Save and Load share loadSavesScreen. Going from Save to Load, Leave(Save) starts a
		/// normal hide; the screen is then still not Invisible here, so it is hidden instantly and
		/// reopened in the new mode.
		/// </summary>
		private void Enter(States state, Actions causingAction)
		{
			switch (state)
			{
			case States.Save:
				if (loadSavesScreen.Visibility != UIAbstractShowable.VisibilityState.Invisible)
				{
					WindowsUtils.HideWindow(loadSavesScreen, instant: true);
				}
				// Set before showing, because the visibility handler reads this static Mode to
				// choose between SaveScreenShown and LoadScreenShown.
				LoadSavesScreen.Mode = LoadSavesScreen.GameSavesMode.Save;
				WindowsUtils.ShowWindow(loadSavesScreen);
				saveToggle.State = true;
				break;
			case States.Load:
				if (loadSavesScreen.Visibility != UIAbstractShowable.VisibilityState.Invisible)
				{
					WindowsUtils.HideWindow(loadSavesScreen, instant: true);
				}
				LoadSavesScreen.Mode = LoadSavesScreen.GameSavesMode.Load;
				WindowsUtils.ShowWindow(loadSavesScreen);
				loadToggle.State = true;
				break;
			case States.Settings:
				// Settings replaces the left content rather than opening beside it; Leave shows
				// that content again.
				leftContentShowable.Hide(true);
				WindowsUtils.ShowWindow(systemSettingsScreen);
				break;
			case States.GameOptions:
				WindowsUtils.ShowWindow(inGameOptionsWindow);
				gameOptionsToggle.State = true;
				break;
			case States.Resign:
				resignShowable.Show();
				resignToggle.State = true;
				break;
			case States.StateShare:
				WindowsUtils.ShowWindow(stateShareScreen);
				stateShareToggle.State = true;
				break;
			}
		}

		/// <summary>
		/// Each case undoes its Enter case. Hides are animated, except the settings screen, which
		/// is hidden instantly while the left content returns.
		/// </summary>
		private void Leave(States state, Actions causingAction)
		{
			switch (state)
			{
			case States.Save:
				WindowsUtils.HideWindow(loadSavesScreen);
				saveToggle.State = false;
				break;
			case States.Load:
				WindowsUtils.HideWindow(loadSavesScreen);
				loadToggle.State = false;
				break;
			case States.Settings:
				leftContentShowable.Show();
				WindowsUtils.HideWindow(systemSettingsScreen, instant: true);
				break;
			case States.GameOptions:
				WindowsUtils.HideWindow(inGameOptionsWindow);
				gameOptionsToggle.State = false;
				break;
			case States.Resign:
				resignShowable.Hide();
				resignToggle.State = false;
				break;
			case States.StateShare:
				WindowsUtils.HideWindow(stateShareScreen);
				stateShareToggle.State = false;
				break;
			}
		}

		/// <summary>
		/// Handles actions that cause no state change. Only Exit while in None does anything, and
		/// it closes the whole pause menu.
		/// </summary>
		private bool ActOn(Actions action)
		{
			if (currentState == States.None && action == Actions.Exit)
			{
				WindowsUtils.HideWindow(this);
				return true;
			}
			return false;
		}

		/// <summary>
		/// The base window sees the event first. An exit event it does not consume goes to the
		/// state machine and counts as caught only when InjectAction returns true.
		/// </summary>
		public override bool CatchInputEvent(ref InputEvent inputEvent)
		{
			if (base.CatchInputEvent(ref inputEvent))
			{
				return true;
			}
			return inputEvent.IsExitEvent() && InjectAction(Actions.Exit);
		}

		/// <summary>
		/// Every handler added here has a matching removal in PreUnload. The four child windows are
		/// fetched once and kept for Enter and Leave. Their VisibilityChange events feed back into
		/// InjectAction, so a child screen closed by its own controls still brings currentState and
		/// the toggles back to None.
		/// </summary>
		protected override IEnumerator PostLoad()
		{
			yield return base.PostLoad();
			inputFilterService = Services.GetService<IInputFilterService>();
			versionLabel.Text = Cyrotor.Framework.Application.Version.ToString("V{0}.0.{1:D2}.{2:D4}-S{3} ({4}, build: {5})");
			resumeButton.LeftClick += ResumeButton_LeftClick;
			saveToggle.Switch += SaveToggle_Switch;
			loadToggle.Switch += LoadToggle_Switch;
			stateShareToggle.Switch += StateShareToggle_Switch;
			settingsButton.LeftClick += SettingsButton_LeftClick;
			gameOptionsToggle.Switch += GameOptionsToggle_Switch;
			resignToggle.Switch += ResignToggle_Switch;
			concedeDefeatButton.LeftClick += ConcedeDefeatButton_LeftClick;
			aiControlButton.LeftClick += AiControlButton_LeftClick;
			copySeedToClipboardButton.LeftClick += CopySeedToClipboardButton_LeftClick;
			quitToMainMenuButton.LeftClick += QuitToMainMenuButton_LeftClick;
			exitToDesktopButton.LeftClick += ExitToDesktopButton_LeftClick;
			loadSavesScreen = WindowsUtils.GetWindow<LoadSavesScreen>();
			stateShareScreen = WindowsUtils.GetWindow<StateShareScreen>();
			systemSettingsScreen = WindowsUtils.GetWindow<SystemSettingsScreen>();
			inGameOptionsWindow = WindowsUtils.GetWindow<InGameOptionsWindow>();
			loadSavesScreen.VisibilityChange += LoadSavesScreen_VisibilityChange;
			stateShareScreen.VisibilityChange += StateShareScreen_VisibilityChange;
			systemSettingsScreen.VisibilityChange += SystemSettingsScreen_VisibilityChange;
			inGameOptionsWindow.VisibilityChange += InGameOptionsWindow_VisibilityChange;
			aiControlButton.UITransform.VisibleSelf = false;
			timeClockPanel.Bind();
		}

		/// <summary>
		/// Child window references are checked for null before their handlers are removed, and are
		/// then cleared.
		/// </summary>
		protected override void PreUnload()
		{
			base.PreUnload();
			timeClockPanel.Unbind();
			resumeButton.LeftClick -= ResumeButton_LeftClick;
			saveToggle.Switch -= SaveToggle_Switch;
			loadToggle.Switch -= LoadToggle_Switch;
			stateShareToggle.Switch -= StateShareToggle_Switch;
			settingsButton.LeftClick -= SettingsButton_LeftClick;
			gameOptionsToggle.Switch -= GameOptionsToggle_Switch;
			resignToggle.Switch -= ResignToggle_Switch;
			concedeDefeatButton.LeftClick -= ConcedeDefeatButton_LeftClick;
			aiControlButton.LeftClick -= AiControlButton_LeftClick;
			copySeedToClipboardButton.LeftClick -= CopySeedToClipboardButton_LeftClick;
			quitToMainMenuButton.LeftClick -= QuitToMainMenuButton_LeftClick;
			exitToDesktopButton.LeftClick -= ExitToDesktopButton_LeftClick;
			if (loadSavesScreen != null)
			{
				loadSavesScreen.VisibilityChange -= LoadSavesScreen_VisibilityChange;
				loadSavesScreen = null;
			}
			if (stateShareScreen != null)
			{
				stateShareScreen.VisibilityChange -= StateShareScreen_VisibilityChange;
				stateShareScreen = null;
			}
			if (systemSettingsScreen != null)
			{
				systemSettingsScreen.VisibilityChange -= SystemSettingsScreen_VisibilityChange;
				systemSettingsScreen = null;
			}
			if (inGameOptionsWindow != null)
			{
				inGameOptionsWindow.VisibilityChange -= InGameOptionsWindow_VisibilityChange;
				inGameOptionsWindow = null;
			}
			inputFilterService = null;
		}

		/// <summary>
		/// The filter created here is destroyed in OnBeginHide through inputFilterHandle.
		/// ScreenShown forces the None state, and the seed, platform and end-game status are read
		/// again on every show.
		/// </summary>
		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			inputFilterHandle = inputFilterService.CreateFilter(InputFilterDeviceMask.AllDevices, 50, 100, activate: true);
			InjectAction(Actions.ScreenShown);
			leftContentShowable.Show(instant);
			RefreshStateShare();
			RefreshSeed();
			RefreshResign();
			buttonsGroup.InteractiveSelf = true;
			AudioUtils.SendAudioEvent(AudioEvents.FullsScreenWindowEntered);
		}

		/// <summary>
		/// Buttons are made non-interactive first. ScreenHidden then runs Leave for any open panel,
		/// hiding its child screen and clearing its toggle, before the input filter is destroyed.
		/// </summary>
		protected override void OnBeginHide(bool instant)
		{
			base.OnBeginHide(instant);
			buttonsGroup.InteractiveSelf = false;
			leftContentShowable.Hide(instant);
			InjectAction(Actions.ScreenHidden);
			AudioUtils.SendAudioEvent(AudioEvents.FullsScreenWindowLeft);
			inputFilterService.DestroyFilter(inputFilterHandle);
			inputFilterHandle = -1;
		}

		private void RefreshStateShare()
		{
			// The state-share toggle is visible only when the distribution platform is Steam.
			DigitalPlatform platform = Services.GetService<IDigitalDistributionService>().GetDigitalPlatform();
			bool visibleSelf = DigitalPlatform.Steam == platform;
			stateShareToggle.UITransform.VisibleSelf = visibleSelf;
		}

		private void RefreshSeed()
		{
			ISessionService service = Services.GetService<ISessionService>();
			// The seed comes from the current session's metadata, stored under the seed option
			// name.
			seed = service.Session.Metadata.GetMetadata(Cyrotor.Mercury.Options.GameOptionsManager.SeedOptionName.ToString());
			seedLabel.Text = TextUtils.StartLocalize("%PauseMenuModalWindowSeedValue").AddParam(seed).Translate("Map Seed: " + seed);
			// Copying is disabled when the seed is null or empty.
			copySeedToClipboardButton.UITransform.InteractiveSelf = !string.IsNullOrEmpty(seed);
		}

		private void RefreshResign()
		{
			// Concede stays enabled unless the end-game status is Completed.
			bool interactiveSelf = ((Snapshots.EndGameSnapshot.PresentationData.EndGameStatus != EndGameStatus.Completed) ? true : false);
			concedeDefeatButton.UITransform.InteractiveSelf = interactiveSelf;
		}

		private void LoadSavesScreen_VisibilityChange(UIAbstractShowable showable, UIAbstractShowable.VisibilityState oldState, UIAbstractShowable.VisibilityState newState)
		{
			// Only the Visible and Hidden states send actions; other visibility changes are
			// ignored.
			switch (newState)
			{
			case UIAbstractShowable.VisibilityState.Visible:
				// Because Save and Load share this screen, the static Mode decides which shown
				// action is sent.
				switch (LoadSavesScreen.Mode)
				{
				case LoadSavesScreen.GameSavesMode.Save:
					InjectAction(Actions.SaveScreenShown);
					break;
				case LoadSavesScreen.GameSavesMode.Load:
					InjectAction(Actions.LoadScreenShown);
					break;
				}
				break;
			case UIAbstractShowable.VisibilityState.Hidden:
				InjectAction(Actions.LoadSavesScreenHidden);
				break;
			}
		}

		private void StateShareScreen_VisibilityChange(UIAbstractShowable showable, UIAbstractShowable.VisibilityState oldState, UIAbstractShowable.VisibilityState newState)
		{
			switch (newState)
			{
			case UIAbstractShowable.VisibilityState.Visible:
				InjectAction(Actions.StateShareScreenShown);
				break;
			case UIAbstractShowable.VisibilityState.Hidden:
				InjectAction(Actions.StateShareScreenHidden);
				break;
			}
		}

		/// <summary>
		/// The settings button only opens this screen. Settings goes back to None only when the
		/// screen reports Hidden.
		/// </summary>
		private void SystemSettingsScreen_VisibilityChange(UIAbstractShowable showable, UIAbstractShowable.VisibilityState oldState, UIAbstractShowable.VisibilityState newState)
		{
			switch (newState)
			{
			case UIAbstractShowable.VisibilityState.Visible:
				InjectAction(Actions.SettingsScreenShown);
				break;
			case UIAbstractShowable.VisibilityState.Hidden:
				InjectAction(Actions.SettingsScreenHidden);
				break;
			}
		}

		private void InGameOptionsWindow_VisibilityChange(UIAbstractShowable showable, UIAbstractShowable.VisibilityState oldState, UIAbstractShowable.VisibilityState newState)
		{
			switch (newState)
			{
			case UIAbstractShowable.VisibilityState.Visible:
				InjectAction(Actions.GameOptionsWindowShown);
				break;
			case UIAbstractShowable.VisibilityState.Hidden:
				InjectAction(Actions.GameOptionsWindowHidden);
				break;
			}
		}

		private void ResumeButton_LeftClick(IUIButton button)
		{
			WindowsUtils.HideWindow(this);
		}

		/// <summary>
		/// Each toggle maps its new state to a paired on/off action. The state machine ignores an
		/// off action that does not match the open panel.
		/// </summary>
		private void SaveToggle_Switch(IUIToggle toggle, bool state)
		{
			InjectAction(state ? Actions.SaveToggleSwitch_On : Actions.SaveToggleSwitch_Off);
		}

		private void LoadToggle_Switch(IUIToggle toggle, bool state)
		{
			InjectAction(state ? Actions.LoadToggleSwitch_On : Actions.LoadToggleSwitch_Off);
		}

		private void StateShareToggle_Switch(IUIToggle toggle, bool state)
		{
			InjectAction(state ? Actions.StateShareSwitch_On : Actions.StateShareSwitch_Off);
		}

		private void SettingsButton_LeftClick(IUIButton button)
		{
			InjectAction(Actions.SettingsButton_Click);
		}

		private void GameOptionsToggle_Switch(IUIToggle toggle, bool state)
		{
			InjectAction(state ? Actions.GameOptionsSwitch_On : Actions.GameOptionsSwitch_Off);
		}

		private void ResignToggle_Switch(IUIToggle toggle, bool state)
		{
			InjectAction(state ? Actions.ResignSwitch_On : Actions.ResignSwitch_Off);
		}

		/// <summary>
		/// Disabled at once so further clicks post no more resign orders; RefreshResign enables it
		/// again on the next show.
		/// </summary>
		private void ConcedeDefeatButton_LeftClick(IUIButton button)
		{
			concedeDefeatButton.UITransform.InteractiveSelf = false;
			Order order = new OrderEmpireResign();
			SandboxManager.PostOrder(order);
			WindowsUtils.HideWindow(this);
		}

		private void AiControlButton_LeftClick(IUIButton button)
		{
		}

		private void CopySeedToClipboardButton_LeftClick(IUIButton button)
		{
			// Copies the seed read at the last show, then shows a short notice for one second.
			GUIUtility.systemCopyBuffer = seed.ToString();
			UserInstructionWindow.ShowForSeconds("%InstructionCopiedToClipboard", 1f);
		}

		private void QuitToMainMenuButton_LeftClick(IUIButton button)
		{
			// Asks for confirmation first. Cancel only dismisses the box, and Ok calls
			// QuitToMainMenu.
			MessageModalWindow.ShowMessage(new MessageModalWindow.Message
			{
				Title = "%PauseMenuQuitToMainMenuButtonTitle",
				Description = "%PauseMenuQuitToMainMenuConfirmDescription",
				Buttons = new MessageBoxButton.Data[2]
				{
					new MessageBoxButton.Data(MessageBox.Choice.Cancel, null, isDismiss: true),
					new MessageBoxButton.Data(MessageBox.Choice.Ok, () => QuitToMainMenu())
				}
			});
		}

		private bool QuitToMainMenu()
		{
			// Requests the out-of-game runtime state, then hides the menu instantly instead of
			// animating it.
			Services.GetService<IRuntimeService>().Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_OutGame));
			WindowsUtils.HideWindow(this, instant: true);
			return true;
		}

		private void ExitToDesktopButton_LeftClick(IUIButton button)
		{
			// Asks for confirmation the same way; Ok leads to ExitToDesktop.
			MessageModalWindow.ShowMessage(new MessageModalWindow.Message
			{
				Title = "%PauseMenuExitToDesktopButtonTitle",
				Description = "%PauseMenuExitToDesktopConfirmDescription",
				Buttons = new MessageBoxButton.Data[2]
				{
					new MessageBoxButton.Data(MessageBox.Choice.Cancel, null, isDismiss: true),
					new MessageBoxButton.Data(MessageBox.Choice.Ok, () => ExitToDesktop())
				}
			});
		}

		/// <summary>
		/// Quits the application. It returns true to match the callback shape used by the message
		/// box.
		/// </summary>
		private bool ExitToDesktop()
		{
			Cyrotor.Framework.Application.Quit();
			return true;
		}
	}
}

using Cyrotor.Framework;
using Cyrotor.Framework.Runtime;
using Cyrotor.Framework.Session;
using Cyrotor.Graphics.Profiling;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.PlayerProfile;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.Session;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Tutorial;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using Cyrotor.UI.Windows.Overlays;
using Cyrotor.UI.Windows.Overlays.FieldBag;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ChatEncoding = Cyrotor.Mercury.Session.ChatEncoding;

namespace Cyrotor.Mercury.UI
{
	public class FTUXScreen : UIWindow, IFTUXScreen
	{
		#region Nested Types
		[CanGenerateUIMapper(Prefix = "FTUXProfiles")]
		public enum Profiles
		{
			Beginner = 0,

			Advanced = 1,

			Seasoned = 2,

			[ExcludeFromUIMapperGeneration]
			Invalid = 3
		}
		public struct ProfileConfig
		{
			#region Constructor
			public ProfileConfig(TutorialLevel tutorialLevel, bool isTutorialEnabled, string scenarioName, string gameDifficultyName, bool forceActivateGrid)
			{
				TutorialLevel = tutorialLevel;
				IsTutorialEnabled = isTutorialEnabled;
				IsValid = true;
				ScenarioName = scenarioName;
				GameDifficultyName = gameDifficultyName;
				ForceActivateGrid = forceActivateGrid;
			}
			#endregion

			#region Properties
			public readonly TutorialLevel TutorialLevel;
			public readonly bool IsTutorialEnabled;
			public readonly bool IsValid;
			public readonly string ScenarioName;
			public readonly string GameDifficultyName;
			public readonly bool ForceActivateGrid;
			#endregion
		}

		public enum States
		{
			Tutorial = 0,
			Avatar = 1,
			TutorialVideos = 2,
			Lobby = 3,
			AccessibilitySettings = 4,
			RequestingOutGame = 5,
			RequestingSession = 6,
			Invalid = 7
		}

		enum Action
		{
			/// <summary>
			/// The window was shown.
			/// </summary>
			ScreenShow = 0,

			/// <summary>
			/// The window was hidden.
			/// </summary>
			ScreenHidden = 1,
			ExitInput = 2,
			GameState_OutGame = 3,
			Session_Ready = 4,
			Session_Unready = 5,
			Next = 6,
			Previous = 7,
			AccessibilitySettings = 8,
			CustomizeAvatar = 9,
			TutorialVideos = 10,
			CustomLobby = 11,
			MainMenu = 12,
			Play = 13,
			Invalid = 14
		}
		#endregion

		#region Fields

		/// <summary>
		/// Raising this number makes every stored "done" flag from an older revision read as not
		/// done, so the welcome screen is shown again once.
		/// </summary>
		private static readonly int FTUXDoneRevision = 1;

		public static readonly ProfileConfig[] ProfileConfigsPerProfileIndex;

		[SerializeField] 
		private FTUXTutorialPanel tutorialPanel;

		[SerializeField] 
		private FTUXAccessibilitySettingsPanel accessibilitySettingsPanel;

		[SerializeField] 
		private FTUXLobbyPanel lobbyPanel;

		[SerializeField] 
		private FTUXAvatarPanel avatarPanel;

		[SerializeField] 
		private UIButton quitButton;

		States currentState = States.Invalid;
		States previousState = States.Invalid;
		Action lastStateChangingAction = Action.Invalid;
		Profiles currentProfile = Profiles.Invalid;

		private WindowsSharedData.GameState lastGameState = WindowsSharedData.GameState.OutGame;

		private ISessionService sessionService;
		private Session.Session session;
		private bool isSessionReady;
		private ITutorialService tutorialService;
		private ITutorialSettingsService tutorialSettingsService;

		/// <summary>
		/// The palette definition that's currently in use by the lobby session.
		/// This may be null, if the session is currently transitionning, i.e. when the session is not yet ready.
		/// </summary>
		PaletteDefinition paletteDefinition;

		List<EmpireSymbolDefinition> empireSymbolDefinitions = new List<EmpireSymbolDefinition>();

		#endregion
		#region Properties
		public Profiles CurrentProfile => currentProfile;

		/// <summary>
		/// Indexing by (int)currentProfile means this throws while the profile is still Invalid
		/// (3), because the table holds only Beginner, Advanced and Seasoned entries and is sized
		/// from the enum's member count, which is 4 with Invalid included.
		/// </summary>
		public ref ProfileConfig CurrentProfileConfig => ref ProfileConfigsPerProfileIndex[(int) currentProfile];

		/// <summary>
		/// True if the session is currently established enough, not in transition from one type to another.
		/// </summary>
		public bool IsSessionReady => session != null && isSessionReady && session.SessionMode == SessionMode.Local; 

		public PaletteDefinition PaletteDefinition => paletteDefinition;

		/// <summary>
		/// Gets the player's current palette index. This may not be applied in game, it's just merely for preview. 
		/// Such as, the simulation keeps using the original one over the game's duration. 
		/// This may returns -1 if the information is unavailable currently.
		/// </summary>
		public int PaletteColorIndex
		{
			get
			{
				// Ask the session
				if (IsSessionReady && session.Slots.TryGetSlot(session.LocalMember, out SessionSlot slot))
				{
					return slot.ColorIndex;
				}
				return -1;
			}
		}

		/// <summary>
		/// Gets the empire symbols that are allowed to be set by the local user as registered in the game and described in the data warehouse.
		/// </summary>
		public List<EmpireSymbolDefinition> EmpireSymbolDefinitions => empireSymbolDefinitions;

		/// <summary>
		/// Gets the player's current empire symbol. This may not be applied in game, it's just merely for preview, 
		/// such as, the simulation keeps using the original one over the game's duration. 
		/// This may returns the <see cref="StaticString.Empty"/> if the information is unavailable currently.
		/// </summary>
		public StaticString EmpireSymbolDefinitionName
		{
			get
			{
				// Ask the session
				if (IsSessionReady && session.Slots.TryGetSlot(session.LocalMember, out SessionSlot slot))
				{
					return slot.EmpireSymbol;
				}

				return StaticString.Empty;
			}
		}
		#endregion

		#region Interface
		void IFTUXScreen.SetProfile(Profiles profile)
		{
			currentProfile = profile;

			ProfileConfig profileConfig = ProfileConfigsPerProfileIndex[(int)profile];
			// Applying the level here, and again in SetupTutorial when the tutorial step is left,
			// keeps the services in step with the panel's selection.
			tutorialSettingsService.ActivateTutorialSetting = profileConfig.IsTutorialEnabled;
			if (tutorialService.Level != profileConfig.TutorialLevel)
			{
				tutorialService.ChangeLevel(profileConfig.TutorialLevel);
			}

			tutorialPanel.OnProfileChanged();
		}

		void IFTUXScreen.SetEmpireColor(int colorIndex)
		{
			// Choosing the color already held sends nothing and only refreshes the lobby widgets,
			// so the selection display stays in sync.
			if (PaletteColorIndex == colorIndex)
			{
				lobbyPanel.RefreshColorStates();
				return;
			}

			// GetSlot is called without a readiness check; this assumes the session is open and
			// has a slot for the local member.
			int localMemberSlotIndex = session.Slots.GetSlot(session.LocalMember).Index;
			// The change is requested through a session chat message and not applied locally; the
			// registry keeps the color per slot index for later sessions.
			string chatMessage = ChatEncoding.QueryColor.Encode(localMemberSlotIndex, colorIndex);
			session.SendChatMessage(chatMessage);

			Cyrotor.Framework.Application.Registry.SetValue(
				string.Format(Registers.SlotColorName, localMemberSlotIndex),
				colorIndex
			);
		}

		void IFTUXScreen.SetEmpireSymbol(StaticString symbolDefinitionName)
		{
			if (EmpireSymbolDefinitionName == symbolDefinitionName)
			{
				lobbyPanel.RefreshSymbolStates();
				return;
			}

			int localMemberSlotIndex = session.Slots.GetSlot(session.LocalMember).Index;
			string chatMessage = ChatEncoding.QueryEmpireSymbol.Encode(localMemberSlotIndex, symbolDefinitionName.ToString());
			session.SendChatMessage(chatMessage);

			Cyrotor.Framework.Application.Registry.SetValue(
				string.Format(Registers.SlotEmpireSymbolName, localMemberSlotIndex),
				symbolDefinitionName
			);
		}

		void IFTUXScreen.SetAvatar()
		{
			// Send chat message regarding the updated avatar.
			string avatarEncoding = ChatEncoding.Avatar.Encode(ref Services.GetService<IPlayerProfileService>().PlayerProfileSummary.SharedData.AvatarSummary);
			session.SendChatMessage(avatarEncoding);
		}

		void IFTUXScreen.RequestNext()
		{
			TryTransition(Action.Next);
		}

		void IFTUXScreen.RequestPrevious()
		{
			TryTransition(Action.Previous);
		}

		void IFTUXScreen.RequestAccessibilitySettings()
		{
			TryTransition(Action.AccessibilitySettings);
		}

		void IFTUXScreen.RequestCustomizeAvatar()
		{
			TryTransition(Action.CustomizeAvatar);
		}

		void IFTUXScreen.RequestTutorialVideos()
		{
			TryTransition(Action.TutorialVideos);
		}

		void IFTUXScreen.RequestMainMenu()
		{
			TryTransition(Action.MainMenu);
		}

		void IFTUXScreen.RequestCustomLobby()
		{
			WindowsUtils.HideWindow(this);
		}

		void IFTUXScreen.RequestPlay()
		{
			session.Metadata.SetMetadata("Ready", true);
		}

		void IFTUXScreen.RequestBeginnerPlay()
		{
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Called to notify the window something major has changed about the game.
		/// </summary>
		/// <param name="gameState"></param>
		public void SetGameState(WindowsSharedData.GameState gameState)
		{
			WindowsSharedData.GameState previousGameState = lastGameState;
			lastGameState = gameState;

			// Only a move from Staging to OutGame counts as the main-menu request completing;
			// other game state changes are just recorded.
			if (previousGameState == WindowsSharedData.GameState.Staging && gameState == WindowsSharedData.GameState.OutGame)
			{
				TryTransition(Action.GameState_OutGame);
				return;
			}
		}

		private bool TryTransition(Action action)
		{
			// Only works when the window is shown.
			if (!Shown)
			{
				return false;
			}

			// A state can be left only by an action that ComputeNextState maps for it; any other
			// action keeps the state and is only passed to ActOn.
			States nextState = ComputeNextState(action);
			if (currentState == nextState)
			{
				// Maintains the same state but propagates the action.
				ActOn(action);
				return false;
			}

			#region State Transition
			// The fields are updated before LeaveState and EnterState run, so any handler that
			// calls back into TryTransition already sees the new state.
			previousState = currentState;
			currentState = nextState;
			lastStateChangingAction = action;
			// Leave runs before Enter so the outgoing panel hides before the next one shows.
			LeaveState(previousState, currentState, action);
			EnterState(previousState, currentState, action);
			#endregion

			return true;
		}

		private States ComputeNextState(Action action)
		{
			if (action == Action.ScreenHidden)
			{
				return States.Invalid;
			}

			switch (currentState)
			{
				case States.Invalid:
					if (action == Action.ScreenShow)
					{
						return States.Tutorial;
					}
					break;

				case States.Tutorial:
					switch (action)
					{
						case Action.Next:
							return States.RequestingSession;

						case Action.AccessibilitySettings:
							return States.AccessibilitySettings;
					}
					break;

				case States.AccessibilitySettings:
					if (action == Action.ExitInput || action == Action.Previous)
					{
						return States.Tutorial;
					}
					break;

				case States.RequestingSession:
					if (action == Action.Session_Ready)
					{
						return States.Lobby;
					}
					break;

				case States.Lobby:
					switch (action)
					{
						// The custom lobby action stays in Lobby; RequestCustomLobby hides the
						// window directly instead of changing state.
						case Action.CustomLobby:
							break;

						case Action.CustomizeAvatar:
							return States.Avatar;

						case Action.TutorialVideos:
							return States.TutorialVideos;

						case Action.MainMenu:
							return States.RequestingOutGame;

						// Losing session readiness while in Lobby goes back to waiting, so the
						// lobby panel is hidden until the session is ready again.
						case Action.Session_Unready:
							return States.RequestingSession;
					}
					break;

				case States.Avatar:
					if (action == Action.ExitInput || action == Action.Previous)
					{
						return States.Lobby;
					}
					break;

				case States.TutorialVideos:
					if (action == Action.ExitInput || action == Action.Previous)
					{
						return States.Lobby;
					}
					break;
			}

			return currentState;
		}

		private void ActOn(Action action)
		{
			if (currentState == States.RequestingOutGame)
			{
				if (action == Action.GameState_OutGame)
				{
					WindowsUtils.HideWindow(this);
				}
			}
		}

		private void EnterState(States previousState, States currentState, Action cause)
		{
			switch (currentState)
			{
				case States.Tutorial:
					// The profile is reset only on a fresh show, so coming back from accessibility
					// settings keeps the chosen level.
					if (previousState == States.Invalid)
					{
						currentProfile = Profiles.Invalid;
					}
					// The panel is shown instantly the first time and with its transition on later
					// visits.
					tutorialPanel.Show(!tutorialPanel.HasBeenShownOnce);
					break;

				case States.AccessibilitySettings:
					accessibilitySettingsPanel.Show(false);
					break;
				
				case States.Avatar:
					avatarPanel.Show(false);
					break;

				case States.TutorialVideos:
					TutorialVideosScreen videosWindow = WindowsUtils.GetWindow<TutorialVideosScreen>();
					videosWindow.SetOrigin(TutorialVideosScreen.Origin.FTUX);
					WindowsUtils.ShowWindow(videosWindow, false);
					break;

				case States.RequestingSession:
					IRuntimeService runtimeService = Services.GetService<IRuntimeService>();
					if (runtimeService != null)
					{
						// Seasoned has an empty scenario name, so it starts staging without a
						// preset scenario.
						if (string.IsNullOrEmpty(CurrentProfileConfig.ScenarioName))
						{
							// The return skips the closing break; staging is posted and the state
							// then waits for Session_Ready.
							runtimeService.Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_Staging), new RuntimeStateFTUXStartParameter());
							return;
						}
						else 
						{
							runtimeService.Runtime.FiniteStateMachine.PostStateChange(
								typeof(RuntimeState_Staging),
								new RuntimeStateScenarioParameter(CurrentProfileConfig.ScenarioName, false, true),
								new RuntimeStateFTUXStartParameter()
							);
							return;
						}
					}
					break;

				case States.Lobby:
					lobbyPanel.Show(!lobbyPanel.HasBeenShownOnce);
					break;

				case States.RequestingOutGame:
					IRuntimeService _runtimeService = Services.GetService<IRuntimeService>();
					if (_runtimeService != null)
					{
						_runtimeService.Runtime.FiniteStateMachine.PostStateChange(
							typeof(RuntimeState_OutGame),
							null
						);
					}
					break;
			}
		}

		private void LeaveState(States currentState, States nextState, Action cause)
		{
			// Moving to a real state hides the old panel instantly, so it does not animate out
			// over the incoming one; only ScreenHidden, which maps to no state, keeps the
			// animation.
			bool instant = nextState != States.Invalid;
			switch (currentState)
			{
				case States.Tutorial:
					// Going to accessibility settings returns to Tutorial afterwards, so the
					// profile is applied only when the tutorial step is left for good.
					if (nextState != States.AccessibilitySettings)
					{
						SetupTutorial();
					}
					tutorialPanel.Hide(instant);
					break;

				case States.AccessibilitySettings:
					accessibilitySettingsPanel.Hide(instant);
					break;

				case States.Avatar:
					avatarPanel.Hide(instant);
					break;

				case States.TutorialVideos:
					WindowsUtils.HideWindow<TutorialVideosScreen>(instant);
					break;

				case States.Lobby:
					lobbyPanel.Hide(instant);
					break;
			}
		}
		#endregion

		#region UIWindow

		static FTUXScreen()
		{
			// The table is sized from the enum's member count, so Invalid gets an entry that stays
			// default; its IsValid is false because only the constructor sets it to true.
			ProfileConfigsPerProfileIndex = new ProfileConfig[Enum.GetValues(typeof(Profiles)).Length];
			ProfileConfigsPerProfileIndex[(int)Profiles.Beginner] = new ProfileConfig(
				TutorialLevel.BeginnerTop,
				true,
				"FTUX_Beginner_Small_Easy_4Empires",
				"Sandbox",
				forceActivateGrid: true
			);
			ProfileConfigsPerProfileIndex[(int)Profiles.Advanced] = new ProfileConfig(
				TutorialLevel.IntermediateBasics,
				true,
				"FTUX_Advanced_Normal_Normal_6Empires",
				"Easy",
				forceActivateGrid: false
			);
			ProfileConfigsPerProfileIndex[(int)Profiles.Seasoned] = new ProfileConfig(
				TutorialLevel.IntermediateBasics,
				false,
				string.Empty,
				"Normal",
				forceActivateGrid: false
			);
		}

		public static bool IsFtuxDone()
		{
			bool done = Cyrotor.Framework.Application.Registry.GetValue(Registers.FTUXDone, false);

			if (done)
			{
				// In case the register is outdated, relaunch the FTUX.
				done = Cyrotor.Framework.Application.Registry.GetValue(Registers.FTUXDoneRegistryVersion, 0) == FTUXDoneRevision;
			}

			return done;
		}

		public static void MarkFTUXAsDone()
		{
			Cyrotor.Framework.Application.Registry.SetValue(Registers.FTUXDone, true);
			Cyrotor.Framework.Application.Registry.SetValue(Registers.FTUXDoneRegistryVersion, FTUXDoneRevision);
		}

		/// <summary>
		/// Catches an incoming Input event.
		/// </summary>
		/// <param name="inputEvent">The Input event being propagated.</param>
		/// <returns>True if the Input event has been catch, false otherwise.</returns>
		public override bool CatchInputEvent(ref InputEvent inputEvent)
		{
			if (base.CatchInputEvent(ref inputEvent))
			{
				return true;
			}
			else if (inputEvent.IsExitEvent() && TryTransition(Action.ExitInput))
			{
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Loads this UIWindow, allocates requiring resources (e.g. from memory, video memory, etc.)
		/// </summary>
		protected override void Load()
		{
			// The button is loaded before base.Load; its click handler is removed again in Unload.
			quitButton.LoadIfNecessary();
			base.Load();
			quitButton.LeftClick += QuitButton_LeftClick;
		}

		/// <summary>
		/// Unloads this UIWindow, de-allocates resources (e.g. from memory, video memory, etc.)
		/// </summary>
		protected override void Unload()
		{
			quitButton.LeftClick -= QuitButton_LeftClick;
			base.Unload();
		}

		/// <summary>
		/// Executes tasks after the module was loaded.
		/// </summary>
		/// <returns>The coroutine.</returns>
		protected override IEnumerator PostLoad()
		{
			// The services are bound before the panels' PostLoad, which may use them through this
			// screen.
			yield return Services.DoWaitForBindService<ISessionService>(SetSessionService);
			yield return Services.DoWaitForBindService<ITutorialService>((service) => tutorialService = service);
			yield return Services.DoWaitForBindService<ITutorialSettingsService>((service) => tutorialSettingsService = service);

			yield return accessibilitySettingsPanel.PostLoad(this);
			yield return avatarPanel.PostLoad(this);

			tutorialPanel.PostLoad(this);
			lobbyPanel.PostLoad(this);

			yield return base.PostLoad();
		}

		/// <summary>
		/// Executes tasks before the module is unloaded.
		/// </summary>
		protected override void PreUnload()
		{
			base.PreUnload();
			lobbyPanel.PreUnload();
			tutorialPanel.PreUnload();
			avatarPanel.PreUnload();
			accessibilitySettingsPanel.PreUnload();

			// Passing null unhooks the SessionChange handler.
			SetSessionService(null);
			tutorialService = null;
			tutorialSettingsService = null;
		}

		/// <summary>
		/// Shows this UIWindow, performs a transition in animation, positions this UIWindow in front of all other visible UIWindows, optionally sets focus on this UIWindow, optionally plays a sound, method raises the OnBeginShow event.
		/// </summary>
		/// <param name="instant">True to show instantly (transition duration == 0.0f), false to show with transition in animation.</param>
		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			TryTransition(Action.ScreenShow);
		}

		/// <summary>
		/// Hides this UIWindow, performs a transition out animation, optionally plays a sound, method raises the OnBeginHide event.
		/// </summary>
		/// <param name="instant">True to hide instantly (transition duration == 0.0f), false to hide with transition out animation.</param>
		protected override void OnBeginHide(bool instant)
		{
			base.OnBeginHide(instant);
			// Hiding always marks the screen as done, whether the player played, opened the custom
			// lobby or went back to the main menu.
			TryTransition(Action.ScreenHidden);
			MarkFTUXAsDone();
			WindowsUtils.WindowsService.Dirtyfy();
		}
		#endregion

		#region Tutorial
		void SetupTutorial()
		{
			// A ref to the table entry avoids copying the struct; this requires a valid profile.
			ref ProfileConfig profileToApply = ref CurrentProfileConfig;

			ITutorialSettingsService settingsService = Services.GetService<ITutorialSettingsService>();
			settingsService.ActivateTutorialSetting = profileToApply.IsTutorialEnabled;
			// When the tutorial is disabled the level is left as it is.
			if (profileToApply.IsTutorialEnabled)
			{
				Services.GetService<ITutorialService>().ChangeLevel(profileToApply.TutorialLevel);
			}
		}
		#endregion

		#region Session

		void SetSessionService(ISessionService value)
		{
			if (sessionService != null)
			{
				sessionService.SessionChange -= SessionService_SessionChange;
			}

			sessionService = value;

			if (sessionService != null)
			{
				sessionService.SessionChange += SessionService_SessionChange;
			}
		}

		private void SessionService_SessionChange(object sender, SessionChangeEventArgs e)
		{
			// Only local sessions are tracked; readiness is cleared first, and SetSession then
			// reads the configuration flag again.
			if (e.SessionChangeAction == SessionChangeAction.Open && e.Session.SessionMode == SessionMode.Local)
			{
				isSessionReady = false;
				SetSession(sessionService.Session as Session.Session);
			}
			else if (e.SessionChangeAction == SessionChangeAction.Close && e.Session.SessionMode == SessionMode.Local)
			{
				isSessionReady = false;
				SetSession(null);
			}
		}

		void SetSession(Session.Session value)
		{
			if (session != null)
			{
				// Unhooking the old session and reporting it unready before switching ensures the
				// state machine never holds a lobby for a dead session.
				session.MetadataChange -= Session_MetadataChange;
				session.SessionSlotChange -= Session_SessionSlotChange;
				isSessionReady = false;
				OnSessionReadyChanged(false);
			}

			session = value;

			if (session != null)
			{
				session.MetadataChange += Session_MetadataChange;
				session.SessionSlotChange += Session_SessionSlotChange;

				// A session that was already configured when it was attached counts as ready at
				// once, since its SessionConfigurationComplete change has already fired.
				isSessionReady = session.Metadata.GetMetadata<bool>("SessionConfigurationComplete", false);
				if (isSessionReady)
				{
					OnSessionReadyChanged(true);
				}
			}
		}

		private void Session_SessionSlotChange(object sender, SessionSlotChangeEventArgs e)
		{
			lobbyPanel.RefreshColorStates();
			lobbyPanel.RefreshSymbolStates();
		}

		void Session_MetadataChange(object sender, MetadataChangeEventArgs e)
		{
			// Changes that arrive while the session is neither open nor opening are ignored.
			if (!session.IsOpened && !session.IsOpening)
			{
				return;
			}

			if (e.Key == "SessionConfigurationComplete")
			{
				isSessionReady = true;
				OnSessionReadyChanged(true);
				return;
			}

			if (!isSessionReady)
			{
				return;
			}

			if (e.Key == "LoadingGame")
			{
				// While a game is loading the window stops taking input.
				UITransform.InteractiveSelf = !session.Metadata.GetMetadata<bool>("LoadingGame", false);
			}
		}

		void OnSessionReadyChanged(bool readable)
		{
			if (readable)
			{
				// The palette and symbol list are filled before Session_Ready, so the lobby panel
				// reads them when it is shown.
				paletteDefinition = session.GetCurrentPalette();
				LobbyScreen.RebuildListOfAvailableEmpireSymbols(session, empireSymbolDefinitions);

				TryTransition(Action.Session_Ready);
			}
			else
			{
				// The transition runs before the data is cleared, so panels hide while their data
				// is still there.
				TryTransition(Action.Session_Unready);
				
				paletteDefinition = null;
				empireSymbolDefinitions.Clear();
			}
		}
		#endregion

		#region Interactions

		private void QuitButton_LeftClick(IUIButton source)
		{
			MessageModalWindow.ShowMessage(ref MainMenuScreen.QuitMessage);
		}
		#endregion
	}
}

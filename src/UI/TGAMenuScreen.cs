/*
 * Drives a scenario start menu window. PostLoad waits for five services in turn, then fills the
 * version label, binds the AI difficulty drop list to the difficulty option's states, wires the
 * button handlers and binds the scenario card. The window reports it is ready to show only once a
 * session is open and its metadata marks configuration as complete. While the window is shown,
 * profile, persona, member and slot events mark it dirty, and Refresh rebuilds one competitor row
 * per session slot. Choosing a difficulty writes it to every slot and to the registry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cyrotor.Framework;
using static Cyrotor.Framework.Databases;
using Cyrotor.Framework.Options;
using Cyrotor.Framework.Runtime;
using Cyrotor.Framework.Session;
using Cyrotor.Mercury.Data.Scenario;
using Cyrotor.Mercury.Game;
using Cyrotor.Mercury.HttpRequest;
using Cyrotor.Mercury.Options;
using Cyrotor.Mercury.PlayerProfile;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.Session;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class TGAMenuScreen : UIWindow
	{
		private const string OpenDevTGAGettingStartedURL = "https://youtu.be/w1yTD-KFvf8";

		public static readonly StaticString OpenDevTGAScenarioName = new StaticString("Scenario_June21OpenDev");

		internal static readonly StaticString DefaultPresetEntryName = new StaticString("Default");

		private static readonly StaticString MessageModalWindowButtonStartScenarioMapper = new StaticString("MessageModalWindowButtonStartScenario");

		private static readonly StaticString MessageModalWindowButtonResetTutorialAndStartScenarioMapper = new StaticString("MessageModalWindowButtonResetTutorialAndStartScenario");

		[SerializeField]
		private TGAScenarioCard scenarioCard;

		[SerializeField]
		private UITransform competitorSlotsTable;

		[SerializeField]
		private Transform competitorSlotsPrefab;

		[SerializeField]
		private UIButton startScenarioButton;

		[SerializeField]
		private SquircleButton gettingStartedButton;

		[SerializeField]
		private SquircleButton loadPreviousButton;

		[SerializeField]
		private SquircleButton systemSettingsButton;

		[SerializeField]
		private SquircleButton exitToDesktopButton;

		[SerializeField]
		private UIButton connectToG2GButton;

		[SerializeField]
		private UILabel connectedToG2GLabel;

		[SerializeField]
		private UIDropList aiDifficultyDroplist;

		[SerializeField]
		private SquircleButton debugDisconnectButton;

		[SerializeField]
		private UILabel versionDescription;

		private IPlayerProfileService playerProfileService;

		private IPersonaListingService personaListingService;

		private IRuntimeService runtimeService;

		private IGameOptionsService gameOptionService;

		private ISessionService sessionService;

		private Session.Session session;

		private IGameOption gameDifficultyGameOption;

		private GameScenarioDefinition scenarioDefinition;

		private List<SessionSlot> sessionSlots = new List<SessionSlot>();

		private List<Cyrotor.Mercury.Data.Simulation.GameDifficultyDefinition> filteredGameDifficulties = new List<Cyrotor.Mercury.Data.Simulation.GameDifficultyDefinition>();

		private bool isConnected;

		public override bool CatchInputEvent(ref InputEvent inputEvent)
		{
			// Exit events are always consumed here: the first visible drop-list popup is updated,
			// and when none is visible the event is still swallowed instead of reaching the base
			// window.
			if (inputEvent.IsExitEvent())
			{
				foreach (UIDropList dropList in GetComponentsInChildren<UIDropList>())
				{
					if (dropList.Popup.VisibleSelf)
					{
						dropList.UpdatePopupVisibility();
						return true;
					}
				}
				return true;
			}
			return base.CatchInputEvent(ref inputEvent);
		}

		protected override IEnumerator PostLoad()
		{
			yield return base.PostLoad();
			// Each bind is awaited in sequence, so the setup after these calls runs only once all
			// five service fields have been assigned.
			yield return Services.DoWaitForBindService(delegate(IPlayerProfileService service)
			{
				playerProfileService = service;
			});
			yield return Services.DoWaitForBindService(delegate(IPersonaListingService service)
			{
				personaListingService = service;
			});
			yield return Services.DoWaitForBindService(delegate(IRuntimeService service)
			{
				runtimeService = service;
			});
			yield return Services.DoWaitForBindService(delegate(IGameOptionsService service)
			{
				gameOptionService = service;
			});
			// Goes through SetSessionService so the SessionChange subscription is made together
			// with the assignment.
			yield return Services.DoWaitForBindService<ISessionService>(SetSessionService);
			versionDescription.Text = Application.Version.ToString("V{0}.0.{1:D2}.{2:D4}-S{3} ({4}, build: {5})");
			gameDifficultyGameOption = gameOptionService.GetOption(GameOptionsManager.GameDifficultyOptionName);
			InitializeAIDifficultyDropList();
			startScenarioButton.LeftClick += StartScenarioButton_LeftClick;
			gettingStartedButton.LeftClick += GettingStartedButton_LeftClick;
			loadPreviousButton.LeftClick += LoadPreviousButton_LeftClick;
			systemSettingsButton.LeftClick += SystemSettingsButton_LeftClick;
			exitToDesktopButton.LeftClick += ExitToDesktopButton_LeftClick;
			connectToG2GButton.LeftClick += ConnectToG2GButton_LeftClick;
			debugDisconnectButton.LeftClick += DebugDisconnectButton_LeftClick;
			aiDifficultyDroplist.SelectionChange += GameDifficultyDroplist_SelectionChange;
			// The debug disconnect button is visible only for accessibility levels at or below
			// Devopenbeta in the enum's order.
			debugDisconnectButton.UITransform.VisibleSelf = Application.Version.Accessibility <= ApplicationVersionAccessibility.Devopenbeta;
			// The null-conditional leaves scenarioDefinition null when no database is returned.
			scenarioDefinition = Databases.GetDatabase<GameScenarioDefinition>(false)?.GetValue(OpenDevTGAScenarioName);
			scenarioCard.Bind(scenarioDefinition);
		}

		protected override void PreUnload()
		{
			// Teardown mirrors PostLoad: the card is unbound and every handler is detached before
			// the service references are dropped. SetSessionService(null) also removes the
			// SessionChange handler.
			scenarioCard.Unbind();
			scenarioDefinition = null;
			startScenarioButton.LeftClick -= StartScenarioButton_LeftClick;
			gettingStartedButton.LeftClick -= GettingStartedButton_LeftClick;
			loadPreviousButton.LeftClick -= LoadPreviousButton_LeftClick;
			systemSettingsButton.LeftClick -= SystemSettingsButton_LeftClick;
			exitToDesktopButton.LeftClick -= ExitToDesktopButton_LeftClick;
			connectToG2GButton.LeftClick -= ConnectToG2GButton_LeftClick;
			debugDisconnectButton.LeftClick -= DebugDisconnectButton_LeftClick;
			aiDifficultyDroplist.SelectionChange -= GameDifficultyDroplist_SelectionChange;
			aiDifficultyDroplist.Unbind();
			gameDifficultyGameOption = null;
			playerProfileService = null;
			personaListingService = null;
			runtimeService = null;
			gameOptionService = null;
			SetSessionService(null);
			base.PreUnload();
		}

		protected override void OnBeginShow(bool instant)
		{
			UITransform.InteractiveSelf = true;
			base.OnBeginShow(instant);
			// Connection status is read once per show and decides which of the connect button and
			// the connected label is visible.
			isConnected = playerProfileService.ConnectionStatus == PlayerProfileConnectionStatus.Connected;
			playerProfileService.PlayerPersonaGot += PlayerProfileService_ProfileUpdated;
			personaListingService.PersonaPresetListingChanged += PersonaListingService_PersonaPresetListingChanged;
			connectToG2GButton.UITransform.VisibleSelf = !isConnected;
			connectedToG2GLabel.UITransform.VisibleSelf = isConnected;
			// Syncs the drop list with the option's current state each time the window is shown.
			aiDifficultyDroplist.SelectEntry(gameDifficultyGameOption.CurrentState);
		}

		protected override void OnBeginHide(bool instant)
		{
			// Updates the difficulty popup to hidden before the window hides, then detaches the
			// listeners added in OnBeginShow so that subscriptions stay paired per show.
			aiDifficultyDroplist.UpdatePopupVisibility(display: false);
			playerProfileService.PlayerPersonaGot -= PlayerProfileService_ProfileUpdated;
			personaListingService.PersonaPresetListingChanged -= PersonaListingService_PersonaPresetListingChanged;
			base.OnBeginHide(instant);
		}

		protected override void Refresh()
		{
			base.Refresh();
			RefreshCompetitorSlots();
			// GetService may yield null, and the null-conditional then counts that as no saved
			// game, so Getting Started is shown instead of Load Previous.
			bool hasSavedGame = Services.GetService<IGameSerializationService>()?.GetLatestValidGameSaveDescriptor() != null;
			loadPreviousButton.UITransform.VisibleSelf = hasSavedGame;
			gettingStartedButton.UITransform.VisibleSelf = !hasSavedGame;
		}

		protected override bool IsReadyForShowing()
		{
			// If no SessionChange has set the session yet, it is picked up here from the service.
			// This path assigns the field directly, without the member and slot subscriptions that
			// SetSession adds.
			if (session == null && sessionService.Session != null)
			{
				session = sessionService.Session as Session.Session;
			}
			if (session == null)
			{
				return false;
			}
			if (!session.IsOpened)
			{
				return false;
			}
			// Readiness finally rests on the SessionConfigurationComplete metadata flag, which
			// defaults to false when absent.
			return session.Metadata.GetMetadata("SessionConfigurationComplete", defaultValue: false);
		}

		private void PlayerProfileService_ProfileUpdated(ResponseState responseState)
		{
			Dirtyfy();
		}

		private void SetSessionService(ISessionService value)
		{
			// Detaching from the old service before the swap keeps at most one SessionChange
			// subscription, and passing null only detaches; SetSession follows the same pattern
			// for the session's events.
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

		private void SetSession(Session.Session value)
		{
			if (session != null)
			{
				session.MemberChange -= Session_MemberChange;
				session.SessionSlotChange -= Session_SessionSlotChange;
			}
			session = value;
			if (session != null)
			{
				session.MemberChange += Session_MemberChange;
				session.SessionSlotChange += Session_SessionSlotChange;
			}
		}

		private void InitializeAIDifficultyDropList()
		{
			aiDifficultyDroplist.Configure(BindAIDifficultyDroplistItem);
			OptionState[] states = gameDifficultyGameOption.OptionDefinition.States;
			aiDifficultyDroplist.Bind(states);
		}

		private void RefreshCompetitorSlots()
		{
			// Reads session.Slots directly, so session must be set when this runs. Old rows are
			// unbound first, then the cached slot list is rebuilt in session order and the table
			// is sized to it before each row is bound.
			foreach (TGACompetitorSlot competitorRow in competitorSlotsTable.GetChildren<TGACompetitorSlot>(includeInactives: true))
			{
				competitorRow.Unbind();
			}
			ISessionSlotController slots = session.Slots;
			// The slots are cached in this field because the difficulty handler writes to these
			// same slot objects.
			sessionSlots.Clear();
			foreach (SessionSlot slot in slots)
			{
				sessionSlots.Add(slot);
			}
			competitorSlotsTable.ReserveChildren(sessionSlots.Count, competitorSlotsPrefab);
			competitorSlotsTable.RefreshChildren<TGACompetitorSlot, SessionSlot>(sessionSlots, delegate(TGACompetitorSlot competitorSlot, SessionSlot sessionSlot, int index)
			{
				competitorSlot.Bind(sessionSlot, session);
			});
		}

		private void BindAIDifficultyDroplistItem(UITransform item, object entry)
		{
			OptionState optionState = (OptionState)entry;
			// Example: an option state whose Value is Hard is looked up under the key
			// GameDifficulty_Hard.
			StaticString difficultyKey = new StaticString("GameDifficulty_" + optionState.Value);
			UIMapper difficultyMapper = Utils.DataUtils.GetUIMapper(difficultyKey);
			// The label falls back from the mapper's title to its name, and then to an error text
			// built from the key when no mapper exists.
			item.GetComponent<UILabel>().Text = difficultyMapper?.Title ?? difficultyMapper?.Name.ToString() ?? Utils.TextUtils.ErrorText(difficultyKey.ToString());
			item.GetComponent<UITooltip>().Message = difficultyMapper?.Description ?? Utils.TextUtils.ErrorText($"Missing UIMapper for '{difficultyKey}'");
		}

		private bool StartScenario()
		{
			// This local shadows the session field and is read fresh from the service.
			Session.Session session = sessionService.Session as Session.Session;
			// Ready is set only when the local member holds a slot; otherwise nothing changes and
			// false is returned.
			if (session != null && session.Slots != null && session.Slots.TryGetSlot(session.LocalMember, out SessionSlot slot))
			{
				sessionService.Session.Metadata.SetMetadata("Ready", value: true);
				Dirtyfy();
				return true;
			}
			return false;
		}

		private void SessionService_SessionChange(object sender, SessionChangeEventArgs e)
		{
			// Opened attaches the new session and marks the window dirty, while Closed hides the
			// window if it is shown and then detaches the session.
			if (e.SessionChangeAction == SessionChangeAction.Opened)
			{
				SetSession(sessionService.Session as Session.Session);
				Dirtyfy();
			}
			else if (e.SessionChangeAction == SessionChangeAction.Closed)
			{
				if (base.Shown)
				{
					WindowsUtils.HideWindow(this, instant: false);
				}
				SetSession(null);
			}
		}

		private void Session_MemberChange(object sender, MemberChangeEventArgs e)
		{
			Dirtyfy();
		}

		private void Session_SessionSlotChange(object sender, SessionSlotChangeEventArgs e)
		{
			Dirtyfy();
		}

		private void PersonaListingService_PersonaPresetListingChanged()
		{
			Dirtyfy();
		}

		private void LoadPreviousButton_LeftClick(IUIButton button)
		{
			LoadSavesScreen.Mode = LoadSavesScreen.GameSavesMode.Load;
			WindowsUtils.ShowWindow<LoadSavesScreen>(instant: false);
		}

		private void StartScenarioButton_LeftClick(IUIButton button)
		{
			// Blocks input on the whole window until it is next shown, when OnBeginShow re-enables
			// it.
			UITransform.InteractiveSelf = false;
			StartScenario();
		}

		private void GettingStartedButton_LeftClick(IUIButton button)
		{
			UnityEngine.Application.OpenURL(OpenDevTGAGettingStartedURL);
		}

		private void SystemSettingsButton_LeftClick(IUIButton button)
		{
			WindowsUtils.ShowWindow<SystemSettingsScreen>(instant: false);
		}

		private void ExitToDesktopButton_LeftClick(IUIButton button)
		{
			Application.Quit();
		}

		private void ConnectToG2GButton_LeftClick(IUIButton button)
		{
			runtimeService.Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_OutGame));
		}

		private void DebugDisconnectButton_LeftClick(IUIButton button)
		{
			playerProfileService.Disconnect();
			// Disconnects the profile, then requests the out-of-game runtime state through the
			// state machine, the same request the connect button makes.
			runtimeService.Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_OutGame));
		}

		private void GameDifficultyDroplist_SelectionChange(IUIDropList dropList, int newIndex)
		{
			OptionState optionState = (OptionState)aiDifficultyDroplist.SelectedEntry;
			StaticString gameDifficulty = new StaticString("GameDifficulty_" + optionState.Value);
			// Every cached slot gets the same difficulty key, one Commit then applies them
			// together, and the chosen value is saved in the registry under the option's path.
			// Example: with three slots and Value Hard, all three get GameDifficulty_Hard.
			int slotIndex = 0;
			int count = sessionSlots.Count;
			while (slotIndex < count)
			{
				sessionSlots[slotIndex].GameDifficulty = gameDifficulty;
				slotIndex++;
			}
			session.Slots.Commit();
			Application.Registry.SetValue(GameOptionsManager.BuildRegistryPath(((DatatableElement)gameDifficultyGameOption.OptionDefinition).Name.ToString()), optionState.Value);
		}
	}
}

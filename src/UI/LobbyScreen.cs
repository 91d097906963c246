/*
 * Runs the lobby window where a new game session is set up. After loading it waits for the
 * runtime, session, game option, DLC and persona services, then follows the current session's
 * events. Six left tab toggles are paired by index with six center panels, and at most one panel
 * is shown at a time. Once the session metadata holds "SessionConfigurationComplete", it builds
 * faction, empire symbol, banner ornament and persona lists, each filtered by the "dlcs" flag
 * integer. Refresh work is deferred through Dirtyfy and skipped until the session is open, has a
 * local member and is configured. Load and PostLoad wire everything up, and Unload and PreUnload
 * undo it in reverse order.
 */
using System;
using System.Collections.Generic;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Localization;
using Cyrotor.Framework.Networking;
using Cyrotor.Framework.Runtime;
using Cyrotor.Framework.Session;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.DigitalDistribution;
using Cyrotor.Mercury.Options;
using Cyrotor.Mercury.PlayerProfile;
using Cyrotor.Mercury.Persona;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.Session;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using Cyrotor.Wwise.Audio;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// Acts as the game option client for the option panels, as the maps panel's client for map
	/// picks, and as a reloadable target that rebinds the option panels.
	/// </summary>
	public class LobbyScreen : UIWindow, IGameOptionClient, LobbyScreen_MapsPanel.IClient, IReloadable
	{
		/// <summary>
		/// These three group names serve two purposes: binding the option panels in PostLoad and
		/// Reload, and looking up UIMappers for the left tab summaries in Refresh.
		/// </summary>
		public static readonly StaticString WorldOptionsGroupName = "GameOptionGroup_LobbyWorldOptions";
		public static readonly StaticString PaceOptionsGroupName = "GameOptionGroup_LobbyPaceOptions";
		public static readonly StaticString GameDifficultyGroupName = "GameOptionGroup_LobbyDifficultyOptions";

		internal const int MaxLobbySlots = 10;

		/// <summary>
		/// Filled from the current session palette's major empire colors when the session becomes
		/// readable.
		/// </summary>
		internal PaletteColor[] EmpireColors;
		internal List<UIGradient> AvailableColors = new List<UIGradient>();
		/// <summary>
		/// Holds the personae whose summaries passed validation. AllowedPersonae is the subset that
		/// CanPickUpPersona accepts for the current session.
		/// </summary>
		internal ListOfStruct<AvailablePersona> AvailablePersonae = new ListOfStruct<AvailablePersona>();
		internal ListOfStruct<AvailablePersona> AllowedPersonae = new ListOfStruct<AvailablePersona>();
		/// <summary>
		/// Holds the non-hidden factions whose DLC prerequisite is met in the session and whose era
		/// matches the session's starting era.
		/// </summary>
		internal List<FactionDefinition> AvailableFactions = new List<FactionDefinition>();
		internal List<EmpireSymbolDefinition> AvailableEmpireSymbols = new List<EmpireSymbolDefinition>();
		internal List<BannerOrnamentDefinition> AvailableBannerOrnaments = new List<BannerOrnamentDefinition>();

		[SerializeField]
		private LobbyScreen_SessionPanel sessionPanel;
		[SerializeField]
		private LobbyScreen_LobbySlotsPanel lobbySlotsPanel;
		[SerializeField]
		private LobbyScreen_GameOptionsPanel worldOptionsPanel;
		[SerializeField]
		private LobbyScreen_GameOptionsPanel paceOptionsPanel;
		[SerializeField]
		private LobbyScreen_GameOptionsPanel difficultyOptionsPanel;
		[SerializeField]
		private LobbyScreen_MapsPanel mapsPanel;
		[SerializeField]
		private LobbyScreen_DownloadableContentPanel dlcPanel;

		[Header("Left Option Tabs")]
		[SerializeField]
		private UIToggle competitorsTabToggle;
		[SerializeField]
		private UILabel competitorsReadySummaryLabel;
		[SerializeField]
		private UIToggle worldTabToggle;
		[SerializeField]
		private UIImage worldTabBackground;
		[SerializeField]
		private UILabel worldTabSummary;
		[SerializeField]
		private UIToggle paceTabToggle;
		[SerializeField]
		private UIImage paceTabBackground;
		[SerializeField]
		private UILabel paceTabSummary;
		[SerializeField]
		private UIToggle difficultyTabToggle;
		[SerializeField]
		private UIImage difficultyTabBackground;
		[SerializeField]
		private UILabel difficultyTabSummary;
		[SerializeField]
		private UILabel difficultyTabPeacefulModeEnabledLabel;
		[SerializeField]
		private UIToggle mapsTabToggle;
		[SerializeField]
		private UILabel selectedMapLabel;
		[SerializeField]
		private UIToggle dlcTabToggle;
		[SerializeField]
		private UILabel dlcCountLabel;
		[SerializeField]
		private UITransform dlcTitlesGroup;
		[SerializeField]
		private UILabel dlcTitleSample;

		[Header("Status Group")]
		[SerializeField]
		private UITransform statusGroup;
		[SerializeField]
		private UITooltip statusGroupTooltip;
		[SerializeField]
		private UILabel playersReadinessLabel;
		[SerializeField]
		private UILabel waitingOrStartingLabel;

		[Header("Bottom buttons")]
		[SerializeField]
		private UIButton mainMenuButton;
		[SerializeField]
		private UIButton startButton;

		[Header("Audio Events")]
		[SerializeField]
		private AudioEventHandleReference joinLobbyAudioHandle;

		private IRuntimeService runtimeService;
		private ISessionService sessionService;
		private Session.Session session;
		private IGameOptionsService gameOptionService;
		private IDownloadableContentService downloadableContentService;
		private IPersonaService personaService;
		private Cyrotor.Framework.DigitalDistribution.IDownloadableContentService frameworkDownloadableContentService;
		/// <summary>
		/// Gates Refresh and slot change handling. It is read from session metadata in SetSession,
		/// set true by the metadata change handler, and reset whenever the session is dropped or
		/// reloaded.
		/// </summary>
		private bool sessionConfigurationComplete;
		private bool isMultiplayerSave;
		private bool isMapSelected;
		private List<UILabel> allDlcTitles = new List<UILabel>();
		/// <summary>
		/// Starts at -1 so that the first comparison in Refresh differs unless
		/// RebuildListOfAvailableFactions has already stored an era.
		/// </summary>
		private int previousSelectedEraIndex = -1;
		/// <summary>
		/// Load replaces both arrays with six-element arrays. LeftTabToggle_Switch pairs them by
		/// index, so they must stay the same length and order.
		/// </summary>
		private IUIToggle[] leftTabToggles = new IUIToggle[4];
		private UIPanel[] centerPanels = new UIPanel[4];
		private List<GameOptionCard> worldOptionTogglesList = new List<GameOptionCard>();
		private List<GameOptionCard> paceOptionTogglesList = new List<GameOptionCard>();
		private List<GameOptionCard> difficultyOptionTogglesList = new List<GameOptionCard>();

		public bool IsMultiplayerSave => isMultiplayerSave;
		public bool IsShowingLobbySlots => competitorsTabToggle.State;
		public bool IsMapSelected => isMapSelected;
		/// <summary>
		/// Reads the "Ready" flag from session metadata. It is false when there is no session or
		/// the key is absent.
		/// </summary>
		private bool IsLocalPlayerReady => session != null && session.Metadata.GetMetadata("Ready", false);
		/// <summary>
		/// Needs a session. It returns true as soon as one human slot is assigned to a user other
		/// than the local member.
		/// </summary>
		private bool HasAnyGuests
		{
			get
			{
				foreach (SessionSlot sessionSlot in session.Slots)
				{
					if (sessionSlot.IsHuman && sessionSlot.AssignedUser != session.LocalMember)
					{
						return true;
					}
				}
				return false;
			}
		}

		public event Action CenterPanelSwitch;

		/// <summary>
		/// Back or exit input steps out one level at a time: first to the competitors tab, then out
		/// of the slot settings panel, and only then to the quit confirmation. The exit event is
		/// consumed in every case.
		/// </summary>
		public override bool CatchInputEvent(ref InputEvent inputEvent)
		{
			if (inputEvent.IsExitEvent())
			{
				if (!IsShowingLobbySlots)
				{
					LeftTabToggle_Switch(competitorsTabToggle, state: true);
				}
				else if (lobbySlotsPanel.IsSettingsPanelVisible)
				{
					lobbySlotsPanel.HideSettingsPanel();
				}
				else
				{
					ReturnToMainMenu();
				}
				return true;
			}
			return base.CatchInputEvent(ref inputEvent);
		}

		/// <summary>
		/// A null descriptor clears the selection and leaves the slot count alone. A chosen map
		/// forces the slot count to its empire count; for example, a map with 6 empires sets
		/// GameOption_SlotCount to "6" and resizes the session slots to 6.
		/// </summary>
		void LobbyScreen_MapsPanel.IClient.OnMapSelectionRequested(TerrainSaveDescriptor? terrainSaveDescriptor)
		{
			isMapSelected = terrainSaveDescriptor.HasValue;
			if (isMapSelected)
			{
				SetSlotCount(terrainSaveDescriptor.Value.EmpiresCount);
			}
			sessionPanel.RefreshSlotsCountTextFieldAndButtons();
			OutgameUtils.LobbyScreen.UseMap(terrainSaveDescriptor);
			RefreshSelectedMapLabel();
		}

		/// <summary>
		/// Applies the value to the option service and also stores it in the registry under the
		/// option's path. For the seed option, an empty value is stored in the registry as
		/// TextGameOption.RandomValueForRegistry rather than as the raw value.
		/// </summary>
		public void SetGameOption(IGameOption gameOption, string newValue)
		{
			gameOptionService.SetOption(gameOption.OptionDefinition.Name, newValue);
			if (gameOption.OptionDefinition.Name == GameOptionsManager.SeedOptionName && newValue == string.Empty)
			{
				Cyrotor.Framework.Application.Registry.SetValue(GameOptionsManager.BuildRegistryPath(gameOption.OptionDefinition.Name.ToString()), TextGameOption.RandomValueForRegistry);
			}
			else
			{
				Cyrotor.Framework.Application.Registry.SetValue(GameOptionsManager.BuildRegistryPath(gameOption.OptionDefinition.Name.ToString()), newValue);
			}
		}

		/// <summary>
		/// Unbinds the option panels and reloads the session panel's options from the service. It
		/// then rebinds the panels to the same three groups that PostLoad uses.
		/// </summary>
		void IReloadable.Reload()
		{
			worldOptionsPanel.Unbind();
			paceOptionsPanel.Unbind();
			difficultyOptionsPanel.Unbind();
			sessionPanel.UnloadGameOptions();
			sessionPanel.LoadGameOptions(gameOptionService);
			worldOptionsPanel.Bind(Utils.DataUtils.GetUIMapper<OptionsGroupUIMapper>(WorldOptionsGroupName), this);
			paceOptionsPanel.Bind(Utils.DataUtils.GetUIMapper<OptionsGroupUIMapper>(PaceOptionsGroupName), this);
			difficultyOptionsPanel.Bind(Utils.DataUtils.GetUIMapper<OptionsGroupUIMapper>(GameDifficultyGroupName), this);
		}

		/// <summary>
		/// Static so it can fill any list from any session. The "dlcs" metadata is parsed as a
		/// decimal integer of DLC flags and defaults to 0 when absent; int.Parse throws if the
		/// stored text is not numeric.
		/// </summary>
		public static void RebuildListOfAvailableEmpireSymbols(Session.Session session, List<EmpireSymbolDefinition> result)
		{
			result.Clear();
			IDatabase<EmpireSymbolDefinition> database = Databases.GetDatabase<EmpireSymbolDefinition>();
			int installedDLCsFlags = 0;
			if (session.Metadata.TryGetMetadata("dlcs", out string metadata))
			{
				installedDLCsFlags = int.Parse(metadata);
			}
			foreach (EmpireSymbolDefinition empireSymbol in database)
			{
				if (DownloadableContentHelper.IsValidInSession(installedDLCsFlags, ref empireSymbol.DownloadableContentPrerequisite))
				{
					result.Add(empireSymbol);
				}
			}
		}

		/// <summary>
		/// Only the first slot whose persona key matches on both domain and unique identifier
		/// decides the result. That persona is allowed only if the slot is unassigned or held by
		/// the local member. A persona that no slot holds is always allowed.
		/// </summary>
		internal static bool CanPickUpPersona(ref AvailablePersona availablePersona, Session.Session session)
		{
			foreach (SessionSlot slot in session.Slots)
			{
				if (slot.PersonaSummary.Key.Domain == availablePersona.PersonaSummary.Key.Domain && slot.PersonaSummary.Key.UniqueIdentifier == availablePersona.PersonaSummary.Key.UniqueIdentifier)
				{
					return slot.AssignedUser == null || slot.AssignedUser == session.LocalMember;
				}
			}
			return true;
		}

		internal void SetLocalPlayerReady(bool ready)
		{
			session.Metadata.SetMetadata("Ready", ready);
		}

		/// <summary>
		/// Updates the slot count option, which also persists it, before resizing the session's
		/// slots.
		/// </summary>
		internal void SetSlotCount(int count)
		{
			SetGameOption(gameOptionService.GetOption("GameOption_SlotCount"), count.ToString());
			session.Slots.SetSlotCount(count);
		}

		/// <summary>
		/// Uses a linear search on domain plus unique identifier. It returns the index in
		/// AllowedPersonae by default, or in AvailablePersonae when getAllowed is false, and
		/// returns -1 when nothing matches.
		/// </summary>
		internal int GetIndexOfAvailablePersona(PersonaSummary.PersonaDomain personaDomainKey, long personaUniqueIdentifierKey, bool getAllowed = true)
		{
			ListOfStruct<AvailablePersona> listOfStruct = (getAllowed ? AllowedPersonae : AvailablePersonae);
			int length = listOfStruct.Length;
			for (int i = 0; i < length; i++)
			{
				PersonaSummary.PersonaUniqueKey personaUniqueKey = listOfStruct.Data[i].PersonaSummary.Key;
				if (personaUniqueKey.Domain == personaDomainKey && personaUniqueKey.UniqueIdentifier == personaUniqueIdentifierKey)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Builds the paired toggle and panel arrays; entry i of one must belong with entry i of
		/// the other. Toggles, buttons and the maps panel are loaded before base.Load, and handlers
		/// are attached after it.
		/// </summary>
		protected override void Load()
		{
			leftTabToggles = new IUIToggle[6] { competitorsTabToggle, worldTabToggle, paceTabToggle, difficultyTabToggle, mapsTabToggle, dlcTabToggle };
			centerPanels = new UIPanel[6] { lobbySlotsPanel, worldOptionsPanel, paceOptionsPanel, difficultyOptionsPanel, mapsPanel, dlcPanel };
			int toggleCount = leftTabToggles?.Length ?? 0;
			for (int i = 0; i < toggleCount; i++)
			{
				((UIBehaviour)(object)leftTabToggles[i]).LoadIfNecessary();
			}
			mainMenuButton.LoadIfNecessary();
			startButton.LoadIfNecessary();
			mapsPanel.LoadIfNecessary();
			base.Load();
			int switchCount = leftTabToggles?.Length ?? 0;
			for (int j = 0; j < switchCount; j++)
			{
				leftTabToggles[j].Switch += LeftTabToggle_Switch;
			}
			mapsPanel.Client = this;
			mainMenuButton.LeftClick += MainMenuButton_LeftClick;
			startButton.LeftClick += StartButton_LeftClick;
		}

		/// <summary>
		/// Detaches exactly the handlers that Load attached, and clears the maps panel's client
		/// before base.Unload runs.
		/// </summary>
		protected override void Unload()
		{
			int toggleCount = leftTabToggles?.Length ?? 0;
			for (int toggleIndex = 0; toggleIndex < toggleCount; toggleIndex++)
			{
				leftTabToggles[toggleIndex].Switch -= LeftTabToggle_Switch;
			}
			mainMenuButton.LeftClick -= MainMenuButton_LeftClick;
			startButton.LeftClick -= StartButton_LeftClick;
			mapsPanel.Client = null;
			base.Unload();
		}

		/// <summary>
		/// Waits for each service in turn. The session service goes through SetSessionService so
		/// that its SessionChange event gets subscribed. Subpanels receive PostLoad and the option
		/// panels are bound only after every service is available, because they are handed those
		/// services. Eight DLC title labels are reserved up front.
		/// </summary>
		protected override System.Collections.IEnumerator PostLoad()
		{
			yield return base.PostLoad();
			yield return Services.DoWaitForBindService<IRuntimeService>(delegate(IRuntimeService service)
			{
				runtimeService = service;
			});
			yield return Services.DoWaitForBindService<ISessionService>(SetSessionService);
			yield return Services.DoWaitForBindService<IGameOptionsService>(delegate(IGameOptionsService service)
			{
				gameOptionService = service;
			});
			yield return Services.DoWaitForBindService<IDownloadableContentService>(delegate(IDownloadableContentService service)
			{
				downloadableContentService = service;
			});
			yield return Services.DoWaitForBindService<Cyrotor.Framework.DigitalDistribution.IDownloadableContentService>(delegate(Cyrotor.Framework.DigitalDistribution.IDownloadableContentService service)
			{
				frameworkDownloadableContentService = service;
			});
			yield return Services.DoWaitForBindService<IPersonaService>(delegate(IPersonaService service)
			{
				personaService = service;
			});
			gameOptionService.GameOptionChange += GameOptionService_GameOptionChange;
			sessionPanel.PostLoad(this, gameOptionService);
			lobbySlotsPanel.PostLoad(this);
			mapsPanel.PostLoad(sessionService);
			dlcPanel.PostLoad(frameworkDownloadableContentService);
			worldOptionsPanel.Bind(Utils.DataUtils.GetUIMapper<OptionsGroupUIMapper>(WorldOptionsGroupName), this);
			paceOptionsPanel.Bind(Utils.DataUtils.GetUIMapper<OptionsGroupUIMapper>(PaceOptionsGroupName), this);
			difficultyOptionsPanel.Bind(Utils.DataUtils.GetUIMapper<OptionsGroupUIMapper>(GameDifficultyGroupName), this);
			DownloadableContentsHelper.ReserveDLCsListItems(allDlcTitles, dlcTitlesGroup, dlcTitleSample, 8);
		}

		/// <summary>
		/// Reverses PostLoad: it unbinds the panels, unloads the subpanels and unsubscribes from
		/// game option changes. SetSessionService(null) detaches the session service handler before
		/// the references are cleared.
		/// </summary>
		protected override void PreUnload()
		{
			worldOptionsPanel.Unbind();
			paceOptionsPanel.Unbind();
			difficultyOptionsPanel.Unbind();
			dlcPanel.PreUnload();
			mapsPanel.PreUnload();
			lobbySlotsPanel.PreUnload();
			sessionPanel.PreUnload();
			gameOptionService.GameOptionChange -= GameOptionService_GameOptionChange;
			personaService = null;
			frameworkDownloadableContentService = null;
			downloadableContentService = null;
			gameOptionService = null;
			SetSessionService(null);
			runtimeService = null;
			base.PreUnload();
		}

		/// <summary>
		/// Adopts the service's current session if none is tracked yet. Passing a null toggle hides
		/// every center panel. Summaries and the multiplayer-only widgets stay blank or hidden
		/// until Refresh fills them.
		/// </summary>
		protected override void OnBeginShow(bool instant)
		{
			if (session == null && sessionService.Session != null)
			{
				SetSession(sessionService.Session as Session.Session);
			}
			LeftTabToggle_Switch(null, state: false);
			worldTabSummary.Text = string.Empty;
			paceTabSummary.Text = string.Empty;
			difficultyTabSummary.Text = string.Empty;
			difficultyTabPeacefulModeEnabledLabel.UITransform.VisibleSelf = false;
			startButton.UITransform.VisibleSelf = false;
			competitorsReadySummaryLabel.UITransform.VisibleSelf = false;
			statusGroup.UITransform.VisibleSelf = false;
			base.OnBeginShow(instant);
			Dirtyfy();
			Windows.WindowsManager.Instance.RenameSelectedHandle += RenameAction;
		}

		/// <summary>
		/// The screen is registered as hiding the background only once it is fully shown, and it is
		/// removed at the very start of hiding.
		/// </summary>
		protected override void OnEndShow(bool instant)
		{
			base.OnEndShow(instant);
			UIRenderPipelineAsset.ScreensThatHideBackground.Add(this);
		}

		/// <summary>
		/// Dropping the session here detaches all of its event handlers and clears the built lists
		/// through OnSessionReadable(false).
		/// </summary>
		protected override void OnBeginHide(bool instant)
		{
			UIRenderPipelineAsset.ScreensThatHideBackground.Remove(this);
			base.OnBeginHide(instant);
			SetSession(null);
			Windows.WindowsManager.Instance.RenameSelectedHandle -= RenameAction;
			if (lobbySlotsPanel.IsSettingsPanelVisible)
			{
				lobbySlotsPanel.HideSettingsPanel();
			}
		}

		/// <summary>
		/// Hides every center panel once hiding has finished, so the next show starts without a
		/// selected tab.
		/// </summary>
		protected override void OnEndHide(bool instant)
		{
			base.OnEndHide(instant);
			LeftTabToggle_Switch(null, state: false);
		}

		/// <summary>
		/// Returns early, leaving all panels stale, until the session is open, has a local member
		/// and is configured.
		/// </summary>
		protected override void Refresh()
		{
			if (session == null || !session.IsOpened || session.LocalMember == null || !sessionConfigurationComplete)
			{
				return;
			}
			base.Refresh();
			// The option's state index is compared to the last seen era. For example, going from 0
			// to 1 rebuilds the factions; RebuildListOfAvailableFactions then stores
			// session.GetStartingEraIndex() as the new previous value.
			int currentStateIndex = gameOptionService.GetOption(GameOptionsManager.StartingEraOptionName).CurrentStateIndex;
			if (previousSelectedEraIndex != currentStateIndex)
			{
				previousSelectedEraIndex = currentStateIndex;
				RebuildListOfAvailableFactions();
			}
			RebuildListOfAvailableBannerOrnaments();
			RefreshLeftTab(worldTabBackground, worldTabSummary, WorldOptionsGroupName);
			RefreshLeftTab(paceTabBackground, paceTabSummary, PaceOptionsGroupName);
			RefreshGameDifficultyTab(difficultyTabBackground, difficultyTabSummary, GameDifficultyGroupName);
			sessionPanel.Refresh();
			lobbySlotsPanel.Dirtyfy();
			worldOptionsPanel.Dirtyfy();
			paceOptionsPanel.Dirtyfy();
			difficultyOptionsPanel.Dirtyfy();
			mapsPanel.Dirtyfy();
			RefreshSelectedMapLabel();
			dlcPanel.Dirtyfy();
			RefreshDLCsList();
			RefreshReadyCount();
			// In multiplayer the start button stays hidden, and readiness is shown through the
			// status group instead.
			startButton.UITransform.VisibleSelf = !session.IsMultiplayerGame;
			// If no tab is selected, for example after OnBeginShow hid everything, Refresh falls
			// back to the competitors tab.
			if (!IsAnyPanelVisible())
			{
				LeftTabToggle_Switch(competitorsTabToggle, state: true);
			}
		}

		private bool IsAnyPanelVisible()
		{
			int panelCount = centerPanels.Length;
			for (int i = 0; i < panelCount; i++)
			{
				if (centerPanels[i].Shown)
				{
					return true;
				}
			}
			return false;
		}

		private void RefreshSelectedMapLabel()
		{
			selectedMapLabel.Text = (OutgameUtils.LobbyScreen.IsCustomMapSelected() ? "%NewGameMapsTabSelectedCustomMapDescription" : "%NewGameMapsTabSelectedMapDescription");
		}

		private void RefreshDLCsList()
		{
			// The DLC flags come from session metadata and are 0 when there is no session. The
			// count label falls back to "N elements" when no translation is available.
			int dlcCount = DownloadableContentsHelper.RefreshDLCsList(allDlcTitles, dlcTitlesGroup, dlcTitleSample, downloadableContentService, session?.Metadata.GetMetadata("dlcs", 0) ?? 0);
			dlcCountLabel.Text = Utils.TextUtils.StartLocalize("%NewGameDLCsTabCount").AddParam(dlcCount.ToString(), dlcCount).Translate(dlcCount + " elements");
		}

		/// <summary>
		/// Moves the SessionChange handler from the old service to the new one, so at most one
		/// service ever holds it.
		/// </summary>
		private void SetSessionService(ISessionService value)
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

		/// <summary>
		/// Detaches from the old session and marks it unconfigured, then pushes the new session,
		/// which may be null, to the five subpanels before attaching. OnSessionReadable(false) runs
		/// while the old session is still assigned, so its ornament rebuild reads the old session's
		/// metadata.
		/// </summary>
		private void SetSession(Session.Session value)
		{
			if (session != null)
			{
				session.SessionChange -= Session_SessionChange;
				session.MetadataChange -= Session_MetadataChange;
				sessionConfigurationComplete = false;
				OnSessionReadable(readable: false);
				session.MemberChange -= Session_MemberChange;
				session.SessionSlotChange -= Session_SessionSlotChange;
				session.MemberKickRequest -= Session_MemberKickRequest;
			}
			session = value;
			sessionPanel.SetSession(session);
			lobbySlotsPanel.SetSession(session);
			worldOptionsPanel.SetSession(session);
			paceOptionsPanel.SetSession(session);
			difficultyOptionsPanel.SetSession(session);
			if (session != null)
			{
				session.SessionChange += Session_SessionChange;
				// Invoked once right away with default arguments, in step with subscribing.
				Session_SessionChange();
				session.MetadataChange += Session_MetadataChange;
				// A session that is already configured when adopted becomes readable at once;
				// otherwise the metadata change handler waits for the key.
				sessionConfigurationComplete = session.Metadata.GetMetadata("SessionConfigurationComplete", false);
				if (sessionConfigurationComplete)
				{
					OnSessionReadable(readable: true);
				}
				session.MemberChange += Session_MemberChange;
				session.SessionSlotChange += Session_SessionSlotChange;
				session.MemberKickRequest += Session_MemberKickRequest;
			}
		}

		/// <summary>
		/// When readable, it builds the faction, symbol and persona lists, makes the window
		/// interactive and selects the competitors tab. When not readable, it clears colors,
		/// factions and symbols and blocks interaction. Banner ornaments are rebuilt in both cases,
		/// which requires a session.
		/// </summary>
		private void OnSessionReadable(bool readable)
		{
			if (readable)
			{
				isMultiplayerSave = session.Metadata.GetMetadata<bool>("GSD");
				EmpireColors = session.GetCurrentPalette().MajorEmpiresColors;
				RebuildListOfAvailableFactions();
				RebuildListOfAvailableEmpireSymbols(session, AvailableEmpireSymbols);
				RebuildListsOfAvailableAndAllowedPersonae();
				UITransform.InteractiveSelf = true;
				LeftTabToggle_Switch(competitorsTabToggle, state: true);
			}
			else
			{
				AvailableColors.Clear();
				AvailableFactions.Clear();
				AvailableEmpireSymbols.Clear();
				UITransform.InteractiveSelf = false;
			}
			RebuildListOfAvailableBannerOrnaments();
		}

		/// <summary>
		/// Records the session's starting era as the last seen era, so Refresh does not rebuild
		/// again for the same era.
		/// </summary>
		private void RebuildListOfAvailableFactions()
		{
			AvailableFactions.Clear();
			int startingEraIndex = session.GetStartingEraIndex();
			previousSelectedEraIndex = startingEraIndex;
			IDatabase<FactionDefinition> database = Databases.GetDatabase<FactionDefinition>();
			int installedDLCsFlags = 0;
			if (session.Metadata.TryGetMetadata("dlcs", out string metadata))
			{
				installedDLCsFlags = int.Parse(metadata);
			}
			foreach (FactionDefinition faction in database)
			{
				if (!faction.IsHidden && DownloadableContentHelper.IsValidInSession(installedDLCsFlags, ref faction.DLCPrerequisite) && faction.EraIndex == startingEraIndex)
				{
					AvailableFactions.Add(faction);
				}
			}
		}

		private void RebuildListOfAvailableBannerOrnaments()
		{
			AvailableBannerOrnaments.Clear();
			IDatabase<BannerOrnamentDefinition> database = Databases.GetDatabase<BannerOrnamentDefinition>();
			int installedDLCsFlags = 0;
			if (session.Metadata.TryGetMetadata("dlcs", out string metadata))
			{
				installedDLCsFlags = int.Parse(metadata);
			}
			foreach (BannerOrnamentDefinition ornament in database)
			{
				if (DownloadableContentHelper.IsValidInSession(installedDLCsFlags, ref ornament.DLCPrerequisite))
				{
					AvailableBannerOrnaments.Add(ornament);
				}
			}
		}

		/// <summary>
		/// The persona listing service fills a temporary list. Entries whose summary fails
		/// validation are logged and dropped. AllowedPersonae is then derived from the remaining
		/// entries, using the slot assignments at the time of the call.
		/// </summary>
		private void RebuildListsOfAvailableAndAllowedPersonae()
		{
			IPersonaListingService service = Services.GetService<IPersonaListingService>();
			AvailablePersonae.Clear();
			AllowedPersonae.Clear();
			ListOfStruct<AvailablePersona> listOfStruct = new ListOfStruct<AvailablePersona>();
			service.FillAvailablePersona(listOfStruct, true);
			int length = listOfStruct.Length;
			for (int i = 0; i < length; i++)
			{
				ref AvailablePersona element = ref listOfStruct.Data[i];
				if (!personaService.IsSummaryValid(ref element.PersonaSummary))
				{
					Diagnostics.LogError($"Persona: {element.Name} has an invalid summary and will be removed from available personae");
				}
				else
				{
					AvailablePersonae.Add(ref element);
				}
			}
			int availableCount = AvailablePersonae.Length;
			for (int j = 0; j < availableCount; j++)
			{
				ref AvailablePersona availablePersona = ref AvailablePersonae.Data[j];
				if (CanPickUpPersona(ref availablePersona, session))
				{
					AllowedPersonae.Add(ref availablePersona);
				}
			}
		}

		/// <summary>
		/// Builds the state mapper name by appending the header option's current value to the
		/// group's StatesUIMapperPrefix. If no mapper exists under that name, the tab shows a white
		/// texture and an error text that names the missing mapper.
		/// </summary>
		private void RefreshLeftTab(UIImage tabBackground, UILabel tabSummary, StaticString optionsGroupName)
		{
			OptionsGroupUIMapper uIMapper = Utils.DataUtils.GetUIMapper<OptionsGroupUIMapper>(optionsGroupName);
			string currentValue = gameOptionService.GetOption(uIMapper.HeaderOptionName).CurrentValue;
			StaticString stateUIMapperName = uIMapper.StatesUIMapperPrefix + currentValue;
			UIMapper stateUIMapper = Utils.DataUtils.GetUIMapper(stateUIMapperName);
			tabBackground.Texture = stateUIMapper?.GetImage(DataUtils.ImageSize.Small) ?? UITexture.White;
			tabSummary.Text = stateUIMapper?.Title ?? Utils.TextUtils.ErrorText($"Missing UIMapper for value '{stateUIMapperName}'");
		}

		/// <summary>
		/// Peaceful mode counts as enabled only when the service's current session metadata holds
		/// exactly the text "True".
		/// </summary>
		private void RefreshGameDifficultyTab(UIImage tabBackground, UILabel tabSummary, StaticString optionsGroupName)
		{
			RefreshLeftTab(tabBackground, tabSummary, optionsGroupName);
			bool isPeacefulMode = false;
			if (sessionService.Session.Metadata.TryGetMetadata("GameOption_PeacefulMode", out string metadata))
			{
				isPeacefulMode = metadata == "True";
			}
			difficultyTabPeacefulModeEnabledLabel.UITransform.VisibleSelf = isPeacefulMode;
		}

		/// <summary>
		/// Only human slots are counted. For example, 3 humans with 2 ready give readyCount 2 and
		/// humanCount 3 for both readiness labels.
		/// </summary>
		private void RefreshReadyCount()
		{
			int humanCount = 0;
			int readyCount = 0;
			foreach (SessionSlot slot in session.Slots)
			{
				if (slot.IsHuman)
				{
					humanCount++;
					if (slot.IsReady)
					{
						readyCount++;
					}
				}
			}
			// "AllReady" picks the starting texts over the waiting texts in the status group.
			bool metadata = session.Metadata.GetMetadata("AllReady", false);
			competitorsReadySummaryLabel.UITransform.VisibleSelf = session.IsMultiplayerGame;
			if (competitorsReadySummaryLabel.UITransform.VisibleSelf)
			{
				competitorsReadySummaryLabel.Text = Utils.TextUtils.Localize("%NewGameCompetitorsReadyCountFormat", readyCount, humanCount);
			}
			statusGroup.UITransform.VisibleSelf = session.IsMultiplayerGame;
			if (statusGroup.UITransform.VisibleSelf)
			{
				playersReadinessLabel.Text = Utils.TextUtils.Localize("%NewGameCompetitorsReadyCountFormat", readyCount, humanCount);
				waitingOrStartingLabel.Text = (metadata ? "%NewGameStartingTitle" : "%NewGameWaitingTitle");
				statusGroupTooltip.Message = (metadata ? "%NewGameStartingDescription" : "%NewGameWaitingDescription");
			}
		}

		/// <summary>
		/// A host of a multiplayer lobby gets the hosted-lobby description, with "Loaded" inserted
		/// into the key when the "GSD" metadata is true. Everyone else gets the plain lobby
		/// description. Choosing Yes posts a change to RuntimeState_OutGame.
		/// </summary>
		private void ReturnToMainMenu()
		{
			session.Metadata.TryGetMetadata<bool>("GSD", out var value);
			string text = ((session.IsMultiplayerGame && session.IsHosting) ? ("%NewGameScreenQuitHostedLobby" + (value ? "Loaded" : string.Empty) + "MessageBoxConfirmationDescription") : "%NewGameScreenQuitLobbyMessageBoxConfirmationDescription");
			MessageModalWindow.ShowMessage(new MessageModalWindow.Message
			{
				Title = "%NewGameScreenQuitHostedLobbyMessageBoxConfirmationTitle",
				Description = text,
				Buttons = new MessageBoxButton.Data[2]
				{
					new MessageBoxButton.Data(MessageBox.Choice.No),
					new MessageBoxButton.Data(MessageBox.Choice.Yes, () => { runtimeService.Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_OutGame)); return true; }, false)
				}
			});
		}

		private void RenameAction()
		{
			sessionPanel.StartSessionRename();
		}

		private void MainMenuButton_LeftClick(IUIButton button)
		{
			ReturnToMainMenu();
		}

		/// <summary>
		/// Starting a non-multiplayer game only marks the local player ready in session metadata.
		/// </summary>
		private void StartButton_LeftClick(IUIButton startButton)
		{
			SetLocalPlayerReady(ready: true);
		}

		/// <summary>
		/// Ignored while the window is hidden; OnBeginShow picks up the current session instead.
		/// Loaded resets the configuration flag before adopting the new session, and Closed drops
		/// the session.
		/// </summary>
		private void SessionService_SessionChange(object sender, SessionChangeEventArgs e)
		{
			if (!base.Shown)
			{
				return;
			}
			if (e.SessionChangeAction == SessionChangeAction.Loaded)
			{
				sessionConfigurationComplete = false;
				SetSession(sessionService.Session as Session.Session);
				Dirtyfy();
			}
			else if (e.SessionChangeAction == SessionChangeAction.Closed)
			{
				sessionConfigurationComplete = false;
				SetSession(null);
			}
		}

		private void Session_SessionChange(object sender = null, SessionChangeEventArgs e = null)
		{
		}

		/// <summary>
		/// Reacts only when the kick targets the local member. Reason-specific keys of the form
		/// "key+Reason" are used only if localization returns non-empty text for them when given an
		/// empty fallback; otherwise the generic keys remain.
		/// </summary>
		private void Session_MemberKickRequest(object sender, MemberKickRequestEventArgs e)
		{
			string title;
			string description;
			if (e.NetworkIdentifier != session?.LocalMember?.NetworkIdentifier)
			{
				return;
			}
			title = "%MemberKickReasonTitle";
			description = "%MemberKickReasonDescription";
			ILocalizationService service = Services.GetService<ILocalizationService>();
			if (service != null)
			{
				MemberKickReason memberKickReason = (MemberKickReason)e.Reason;
				string titleKey = title + "+" + memberKickReason;
				if (!string.IsNullOrEmpty(service.Localize(titleKey, string.Empty)))
				{
					title = titleKey;
				}
				string descriptionKey = description + "+" + memberKickReason;
				if (!string.IsNullOrEmpty(service.Localize(descriptionKey, string.Empty)))
				{
					description = descriptionKey;
				}
			}
			MessageModalWindow.ShowMessage(new MessageModalWindow.Message
			{
				Title = title,
				Description = description,
				Buttons = new MessageBoxButton.Data[1]
				{
					new MessageBoxButton.Data(MessageBox.Choice.Ok)
				}
			});
		}

		/// <summary>
		/// Ignored unless the session is opening or open. The "SessionConfigurationComplete" key
		/// marks the session configured whatever its value. Every other key is handled only after
		/// configuration is complete.
		/// </summary>
		private void Session_MetadataChange(object sender, MetadataChangeEventArgs e)
		{
			if (!session.IsOpened && !session.IsOpening)
			{
				return;
			}
			if (e.Key == "SessionConfigurationComplete")
			{
				sessionConfigurationComplete = true;
				OnSessionReadable(readable: true);
				Dirtyfy();
			}
			else if (sessionConfigurationComplete)
			{
				if (e.Key == "sn")
				{
					sessionPanel.RefreshSessionNameTextField();
				}
				else if (e.Key == "lt")
				{
					sessionPanel.RefreshLobbyTypeDropList(e.Value);
				}
				else if (e.Key == "AllowSpectator")
				{
					sessionPanel.RefreshAllowSpectatorToggle();
					lobbySlotsPanel.RefreshNow();
				}
				else if (e.Key == "dlcs")
				{
					Dirtyfy();
				}
				else if (e.Key == "LoadingGame")
				{
					// While a game is loading, the whole window is non-interactive.
					bool metadata = session.Metadata.GetMetadata("LoadingGame", false);
					UITransform.InteractiveSelf = !metadata;
				}
			}
		}

		/// <summary>
		/// Plays the join sound only when a member is added, but refreshes the window on any member
		/// change.
		/// </summary>
		private void Session_MemberChange(object sender, MemberChangeEventArgs e)
		{
			if (e.MemberChangeAction == MemberChangeAction.Added)
			{
				UIServiceAccessManager.AudioService.Post2DEvent(joinLobbyAudioHandle.Value);
			}
			Dirtyfy();
		}

		/// <summary>
		/// Slot rows are updated incrementally only while the slots panel is shown. The slot count
		/// controls and ready counts are refreshed either way once the session is configured.
		/// </summary>
		private void Session_SessionSlotChange(object sender, SessionSlotChangeEventArgs e)
		{
			if (sessionConfigurationComplete)
			{
				if (lobbySlotsPanel.Shown)
				{
					if (e.Action == SessionSlotChangeAction.Added)
					{
						lobbySlotsPanel.AddSlot(e.Slot);
					}
					if (e.Action == SessionSlotChangeAction.Removed)
					{
						lobbySlotsPanel.RemoveSlot(e.Slot);
					}
					if (e.Action == SessionSlotChangeAction.Updated)
					{
						lobbySlotsPanel.UpdateSlot(e.Slot);
					}
				}
				sessionPanel.RefreshSlotsCountTextFieldAndButtons();
				RefreshReadyCount();
			}
		}

		private void GameOptionService_GameOptionChange(IGameOption option)
		{
			Dirtyfy();
		}

		/// <summary>
		/// The state argument is ignored. The given toggle becomes the only selected one and its
		/// paired panel the only visible one; a null toggle deselects all of them.
		/// CenterPanelSwitch fires after every switch.
		/// </summary>
		private void LeftTabToggle_Switch(IUIToggle optionTabToggle, bool state)
		{
			int length = leftTabToggles.Length;
			for (int toggleIndex = 0; toggleIndex < length; toggleIndex++)
			{
				bool isSelected = leftTabToggles[toggleIndex] == optionTabToggle;
				leftTabToggles[toggleIndex].State = isSelected;
				centerPanels[toggleIndex].UpdateVisibility(isSelected, !isSelected);
			}
			this.CenterPanelSwitch?.Invoke();
		}
	}
}

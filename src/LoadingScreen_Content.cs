/*
 * Fills a loading screen with a random localized tip, a "leave your mark" card, and either a
 * scenario card or a culture card. Show gets the services and attaches event handlers through
 * property setters. It then shows the scenario card and artwork when a scenario definition exists,
 * and the culture card otherwise. Later save-descriptor, session and slot events redraw the cards.
 * Metadata changes only set a flag, which SpecificUpdate uses to refresh the session slots and
 * option texts. Hide detaches all of it, so Show must run before SpecificUpdate or any
 * event-driven refresh.
 */
using System;
using Cyrotor.Framework;
using Cyrotor.Framework.Localization;
using Cyrotor.Framework.Session;
using Cyrotor.Mercury.Data.Scenario;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Game;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Options;
using Cyrotor.Mercury.Session;
using Cyrotor.Mercury.StateShare;
using Cyrotor.Mercury.UI;
using static Cyrotor.Mercury.UI.Utils;
using static Cyrotor.Mercury.UI.Helpers.DataUtilsExtensions;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury
{
	public class LoadingScreen_Content : UIComponent
	{
		[SerializeField]
		private UIImage artwork;

		[SerializeField]
		private UITexture keyartTexture = UITexture.None;

		[SerializeField]
		private UILabel title;

		[SerializeField]
		private LoadingScreen_SessionSlots sessionSlots;

		[Header("Culture Card")]
		[SerializeField]
		private UILabel civilizationLabel;

		[SerializeField]
		private UIImage affinityIcon;

		[SerializeField]
		private UILabel cultureQuoteLabel;

		[SerializeField]
		private UIImage cultureArt;

		[SerializeField]
		private UILabel cultureTitle;

		[SerializeField]
		private UITransform cultureCard;

		[Header("Scenario Card")]
		[SerializeField]
		private UITransform scenarioCard;

		[SerializeField]
		private UILabel scenarioTitle;

		[SerializeField]
		private UILabel scenarioDescription;

		[SerializeField]
		private UILabel scenarioEra;

		[SerializeField]
		private UILabel scenarioCulture;

		[Header("Tip")]
		[SerializeField]
		private UILabel adviceLabel;

		/// <summary>
		/// Exclusive upper bound for the tip index picked in Show: with 5, keys run from
		/// %LoadingTip0 to %LoadingTip4.
		/// </summary>
		[SerializeField]
		private int maxAdviceQuotes;

		[Header("Leave Your Mark Card")]
		[SerializeField]
		private UITransform leaveYourMarkCard;

		[SerializeField]
		private UILabel stateShareTitle;

		[SerializeField]
		private UILabel stateShareSubTitle;

		[SerializeField]
		private UILabel stateShareDescription;

		[SerializeField]
		private UILabel stateShareFameScore;

		[SerializeField]
		private UILabel stateShareWorldTitle;

		[SerializeField]
		private UILabel stateSharePaceTitle;

		[SerializeField]
		private UILabel stateShareDifficultyTitle;

		[SerializeField]
		private UILabel stateShareWorld;

		[SerializeField]
		private UILabel stateSharePace;

		[SerializeField]
		private UILabel stateShareDifficulty;

		/// <summary>
		/// These names are looked up in the game options service to build the world, pace and
		/// difficulty texts of the leave-your-mark card.
		/// </summary>
		private static readonly StaticString WorldSizeGameOptionName = new StaticString("GameOption_WorldSize");

		private static readonly StaticString GameSpeedGameOptionName = new StaticString("GameOption_GameSpeed");

		private static readonly StaticString GameDifficultyGameOptionName = new StaticString("GameOption_GameDifficulty");

		/// <summary>
		/// Each key is passed to Localize both as the key and as its fallback text.
		/// </summary>
		private static readonly string LoadingScreenLeaveYourMarkCardTitle = "%LoadingScreenLeaveYourMarkCardTitle";

		private static readonly string LoadingScreenLeaveYourMarkCardDescription = "%LoadingScreenLeaveYourMarkCardDescription";

		private ILocalizationService localizationService;

		private ISessionService sessionService;

		private IStateShareBufferManagerService stateShareBufferService;

		private IGameOptionsService gameOptionService;

		private IGameSerializationService gameSerializationService;

		private Cyrotor.Mercury.Session.Session session;

		/// <summary>
		/// Picked once per Show, but written to the advice label only when the culture card is
		/// shown.
		/// </summary>
		private string localizedTipText = string.Empty;

		/// <summary>
		/// Makes sure PresentationDataChanged gets at most one handler, and tells Hide whether
		/// there is one to remove.
		/// </summary>
		private bool isRegisteredToSandboxSandboxSnapshot;

		/// <summary>
		/// Set by the metadata event and cleared by SpecificUpdate, so several metadata changes
		/// between two updates cause a single refresh.
		/// </summary>
		private bool metadataChanged;

		/// <summary>
		/// The setter moves the handler from the old instance to the new one. Setting the same
		/// instance again removes the handler and adds it back, so it is never attached twice, and
		/// null just detaches it.
		/// </summary>
		private IGameSerializationService GameSerializationService
		{
			get
			{
				return gameSerializationService;
			}
			set
			{
				if (gameSerializationService != null)
				{
					gameSerializationService.GameSaveDescriptorChange -= GameSerializationService_GameSaveDescriptorChange;
				}
				gameSerializationService = value;
				if (gameSerializationService != null)
				{
					gameSerializationService.GameSaveDescriptorChange += GameSerializationService_GameSaveDescriptorChange;
				}
			}
		}

		private ISessionService SessionService
		{
			get
			{
				return sessionService;
			}
			set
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
		}

		/// <summary>
		/// Like the other service properties, this setter detaches both handlers from the previous
		/// session before attaching them to the new one.
		/// </summary>
		private Cyrotor.Mercury.Session.Session Session
		{
			get
			{
				return session;
			}
			set
			{
				if (session != null)
				{
					session.SessionSlotChange -= Session_SessionSlotChange;
					session.MetadataChange -= Session_MetadataChange;
				}
				session = value;
				if (session != null)
				{
					session.SessionSlotChange += Session_SessionSlotChange;
					session.MetadataChange += Session_MetadataChange;
				}
			}
		}

		public void Show()
		{
			localizationService = Services.GetService<ILocalizationService>();
			SessionService = Services.GetService<ISessionService>();
			gameOptionService = Services.GetService<IGameOptionsService>();
			GameSerializationService = Services.GetService<IGameSerializationService>();
			stateShareBufferService = Services.GetService<IStateShareBufferManagerService>();
			// Session is kept only if the service has one, and the 'as' cast gives null for any
			// session that is not this namespace's Session type.
			if (SessionService?.Session != null)
			{
				Session = SessionService.Session as Cyrotor.Mercury.Session.Session;
			}
			// The title is cleared here and is only set again on the culture card path.
			title.Text = string.Empty;
			localizedTipText = ((localizationService != null) ? localizationService.Localize("%LoadingTip" + UnityEngine.Random.Range(0, maxAdviceQuotes)) : string.Empty);
			// Runs after localizationService and gameOptionService are fetched, because refreshing
			// the card uses both of them.
			TryShowLeaveYourMarkCardFromHeader();
			// Any scenario definition selects the scenario card; otherwise the culture card is
			// built from the session or the save.
			GameScenarioDefinition gameScenarioDefinition = Services.GetService<IGameScenarioService>()?.GameScenarioDefinition;
			if (gameScenarioDefinition != null)
			{
				ShowScenarioCardAndArtwork(gameScenarioDefinition);
			}
			else
			{
				ShowCultureCardAndKeyArt();
			}
		}

		public void Hide()
		{
			// The handler is removed only if RefreshSessionSlots added it; the flag is reset
			// either way.
			if (Snapshots.SandboxSnapshot != null && isRegisteredToSandboxSandboxSnapshot)
			{
				Snapshots.SandboxSnapshot.PresentationDataChanged -= SandboxSnapshot_PresentationDataChanged;
			}
			isRegisteredToSandboxSandboxSnapshot = false;
			sessionSlots.Hide(false);
			sessionSlots.Unbind();
			Session = null;
			gameOptionService = null;
			stateShareBufferService = null;
			localizationService = null;
			// Assigning through the property detaches the descriptor-change handler.
			GameSerializationService = null;
			SessionService = null;
			adviceLabel.Text = string.Empty;
		}

		public void SpecificUpdate()
		{
			// Resetting the flag before refreshing means a metadata change raised during the
			// refresh is handled on the next update.
			if (metadataChanged)
			{
				metadataChanged = false;
				RefreshSessionSlots();
				RefreshLeaveYourMarkCardSettings();
			}
		}

		private void RefreshSessionSlots()
		{
			// Binding happens only when the slots should be shown and are not yet bound to this
			// session. The visibility update runs in every case, so slots are hidden again when
			// the session no longer qualifies.
			bool shouldShowSessionSlots = sessionSlots.ShouldBeShown(Session);
			if (shouldShowSessionSlots && !sessionSlots.IsBoundTo(Session))
			{
				sessionSlots.Bind(Session);
			}
			if (shouldShowSessionSlots)
			{
				// Only an enabled sandbox snapshot is watched, and only once, so later
				// presentation changes mark the slots dirty.
				if (Snapshots.SandboxSnapshot != null && Snapshots.SandboxSnapshot.Enabled && !isRegisteredToSandboxSandboxSnapshot)
				{
					Snapshots.SandboxSnapshot.PresentationDataChanged += SandboxSnapshot_PresentationDataChanged;
					isRegisteredToSandboxSandboxSnapshot = true;
				}
				sessionSlots.RefreshNow();
			}
			sessionSlots.UpdateVisibility(shouldShowSessionSlots);
		}

		private void ShowScenarioCardAndArtwork(GameScenarioDefinition gameScenarioDefinition)
		{
			scenarioCard.VisibleSelf = true;
			cultureCard.VisibleSelf = false;
			ScenarioUIMapper uIMapper = DataUtils.GetUIMapper<ScenarioUIMapper>(gameScenarioDefinition.Name);
			// Each text falls back separately: a missing mapper gives keyartTexture for the art
			// and error text for the title and description.
			artwork.Texture = uIMapper?.GetImage(Mercury.UI.Helpers.DataUtils.ImageSize.ScenarioFullscreen) ?? keyartTexture;
			scenarioTitle.Text = uIMapper?.Title ?? TextUtils.ErrorText("Missing ScenarioUIMapper");
			scenarioDescription.Text = uIMapper?.HistoricalDescription ?? TextUtils.ErrorText($"Missing ScenarioUIMapper for GameScenarioDefinition '{gameScenarioDefinition.Name}'.");
			// Indexing MajorEmpires[0] means the scenario must define at least one major empire;
			// its faction supplies both the era line and the culture line.
			FactionDefinition datatableElement = gameScenarioDefinition.MajorEmpires[0].FactionDefinition.GetDatatableElement<FactionDefinition>();
			scenarioEra.Text = TextUtils.Localize("%ScenarioCardCurrentEraTitle") + " " + TextUtils.Localize(DataUtils.GetTitle(datatableElement.EraDefinition.Name));
			scenarioCulture.Text = TextUtils.Localize("%ScenarioCardCurrentCultureTitle") + " " + TextUtils.Localize(DataUtils.GetTitle(datatableElement.Name));
		}

		private void ShowCultureCardAndKeyArt()
		{
			artwork.Texture = keyartTexture;
			// The faction comes from the local player's slot first, then from the first slot
			// descriptor of the current save. With neither, the name stays empty, the culture card
			// is hidden and the method returns without setting the title or the tip.
			StaticString factionDefinitionName = StaticString.Empty;
			SessionSlot slotOfLocalPlayer = GetSlotOfLocalPlayer();
			if (slotOfLocalPlayer != null)
			{
				factionDefinitionName = slotOfLocalPlayer.FactionName;
			}
			else
			{
				GameSaveDescriptor gameSaveDescriptor = GameSerializationService?.GameSaveDescriptor;
				if (gameSaveDescriptor != null && (gameSaveDescriptor.GameSaveSessionSlotDescriptors?.Length ?? 0) > 0)
				{
					factionDefinitionName = new StaticString(gameSaveDescriptor.GameSaveSessionSlotDescriptors[0].FactionDefinitionName);
				}
			}
			bool hasFactionDefinition = !StaticString.IsNullOrEmpty(factionDefinitionName);
			cultureCard.VisibleSelf = hasFactionDefinition;
			scenarioCard.VisibleSelf = false;
			if (!hasFactionDefinition)
			{
				return;
			}
			title.Text = "%LoadingScreenTitle";
			adviceLabel.Text = localizedTipText;
			// Redundant with the VisibleSelf = hasFactionDefinition assignment above, since hasFactionDefinition is true at this
			// point.
			cultureCard.VisibleSelf = true;
			cultureTitle.Text = "%LoadingScreenCultureCardTitle";
			// The faction is looked up by name in the FactionDefinition database; its Name is then
			// used as the key for the mapper and the gameplay orientation.
			FactionDefinition value = Databases.GetDatabase<FactionDefinition>().GetValue(factionDefinitionName);
			// The mapper can be null here: the art falls back to UITexture.None, and the quote and
			// title fall back to error text.
			FactionUIMapper uIMapper = DataUtils.GetUIMapper<FactionUIMapper>(value.Name);
			cultureArt.Texture = uIMapper?.GetImage(Mercury.UI.Helpers.DataUtils.ImageSize.FactionCard) ?? UITexture.None;
			cultureQuoteLabel.Text = TextUtils.Localize("%LoadingScreenCultureCardCivilizationQuoteFormat", uIMapper?.Quote ?? TextUtils.ErrorText("Missing FactionUIMapper"));
			civilizationLabel.Text = TextUtils.Localize("%LoadingScreenCultureCardCivilizationNameFormat", ((UIMapper)uIMapper)?.Title ?? TextUtils.ErrorText("Missing FactionUIMapper"));
			GameplayOrientation gameplayOrientation = GameUtils.GetGameplayOrientation(value.Name);
			// The affinity icon shows only for an orientation other than None, and its texture is
			// set only then.
			affinityIcon.UITransform.VisibleSelf = gameplayOrientation != GameplayOrientation.None;
			if (affinityIcon.UITransform.VisibleSelf)
			{
				AffinityUIMapper enumUIMapper = DataUtils.EnumUIMappers.GetEnumUIMapper<AffinityUIMapper>(gameplayOrientation);
				affinityIcon.Texture = ((UIMapper)enumUIMapper)?.GetImage(Mercury.UI.Helpers.DataUtils.ImageSize.Picto) ?? UITexture.None;
			}
		}

		private SessionSlot GetSlotOfLocalPlayer()
		{
			// Returns null unless the session is open and has a local member. Otherwise it returns
			// the first slot assigned to that member, or null if none is.
			if (session == null || !session.IsOpened || session.LocalMember == null)
			{
				return null;
			}
			int i = 0;
			for (int count = session.Slots.Count; i < count; i++)
			{
				if (session.Slots[i].AssignedUser == session.LocalMember)
				{
					return session.Slots[i];
				}
			}
			return null;
		}

		private void TryShowLeaveYourMarkCardFromHeader()
		{
			bool hasStateShareHeader = false;
			if (stateShareBufferService != null)
			{
				StateShareHeader stateShareHeader = stateShareBufferService.GetStateShareHeader();
				hasStateShareHeader = stateShareHeader != null;
				if (hasStateShareHeader)
				{
					RefreshLeaveYourMarkCard(stateShareHeader.UserName, stateShareHeader.Fame.ToString());
				}
			}
			ShowLeaveYourMarkCard(hasStateShareHeader);
		}

		private void TryShowLeaveYourMarkCardFromSave()
		{
			// No null check is needed here: this runs only from the descriptor-change handler,
			// which is attached only while the service is non-null.
			GameSaveDescriptor gameSaveDescriptor = GameSerializationService.GameSaveDescriptor;
			if (gameSaveDescriptor == null)
			{
				return;
			}
			// A descriptor that did not come from state share hides the card, even if Show had
			// already shown it from the state-share header.
			bool originatedFromStateShare = gameSaveDescriptor.OriginatedFromStateShare;
			if (originatedFromStateShare)
			{
				RefreshLeaveYourMarkCard(gameSaveDescriptor.PublisherName, gameSaveDescriptor.PublisherFame.ToString());
			}
			ShowLeaveYourMarkCard(originatedFromStateShare);
		}

		private void ShowLeaveYourMarkCard(bool showStateShareContent)
		{
			leaveYourMarkCard.VisibleSelf = showStateShareContent;
		}

		private void RefreshLeaveYourMarkCard(string userName, string fameScore)
		{
			stateShareSubTitle.OnLocalizationChanged();
			stateShareWorldTitle.OnLocalizationChanged();
			stateSharePaceTitle.OnLocalizationChanged();
			stateShareDifficultyTitle.OnLocalizationChanged();
			// One parameter carrying the user name feeds both the title and the description.
			LocalizedStringParameter stringParameter = new LocalizedStringParameter
			{
				StringValue = userName
			};
			stateShareTitle.Text = localizationService.Localize(LoadingScreenLeaveYourMarkCardTitle, LoadingScreenLeaveYourMarkCardTitle, stringParameter);
			stateShareDescription.Text = localizationService.Localize(LoadingScreenLeaveYourMarkCardDescription, LoadingScreenLeaveYourMarkCardDescription, stringParameter);
			stateShareFameScore.Text = fameScore;
			RefreshLeaveYourMarkCardSettings();
		}

		private void RefreshLeaveYourMarkCardSettings()
		{
			stateShareWorld.Text = SetGameOptionValueText(WorldSizeGameOptionName);
			stateSharePace.Text = SetGameOptionValueText(GameSpeedGameOptionName);
			stateShareDifficulty.Text = SetGameOptionValueText(GameDifficultyGameOptionName);
		}

		/// <summary>
		/// Builds a key from the option's definition name and current value. For example, a
		/// definition named GameOption_GameSpeed with value Fast gives
		/// "%GameOption_GameSpeedFastTitle". A missing option gives an empty string.
		/// </summary>
		private string SetGameOptionValueText(StaticString gameOptionName)
		{
			IGameOption option = gameOptionService.GetOption(gameOptionName);
			if (option != null)
			{
				string text = option.OptionDefinition.Name.ToString() + option.CurrentValue;
				return "%" + text + "Title";
			}
			return string.Empty;
		}

		private void GameSerializationService_GameSaveDescriptorChange(object sender, GameSaveDescriptor newGameSaveDescriptor)
		{
			// A null descriptor is ignored. Otherwise the culture card path runs, and it also
			// hides the scenario card.
			if (newGameSaveDescriptor != null)
			{
				TryShowLeaveYourMarkCardFromSave();
				ShowCultureCardAndKeyArt();
			}
		}

		private void SessionService_SessionChange(object sender, SessionChangeEventArgs e)
		{
			// Only these three actions change the stored session; a join picks up the service's
			// new session, and an exit or disconnect drops it.
			if (e.SessionChangeAction == SessionChangeAction.Joining_2_InGameWaiting)
			{
				Session = sessionService.Session as Cyrotor.Mercury.Session.Session;
			}
			else if (e.SessionChangeAction == SessionChangeAction.InGame_2_RequestExit || e.SessionChangeAction == SessionChangeAction.Leaving_2_Disconnected)
			{
				Session = null;
			}
		}

		private void Session_SessionSlotChange(object sender, SessionSlotChangeEventArgs e)
		{
			// Slot changes redraw the culture card only once the session metadata flag
			// SessionConfigurationComplete is true; a missing flag counts as false.
			if (session != null && session.IsOpened && session.Metadata.GetMetadata("SessionConfigurationComplete", defaultValue: false))
			{
				ShowCultureCardAndKeyArt();
			}
		}

		private void Session_MetadataChange(object sender, MetadataChangeEventArgs e)
		{
			// The work is deferred to SpecificUpdate, so a burst of metadata changes leads to one
			// slot and settings refresh.
			metadataChanged = true;
		}

		private void SandboxSnapshot_PresentationDataChanged()
		{
			// Only marks the slots for a redraw; the redraw itself is left to the slots component.
			sessionSlots.Dirtyfy();
		}
	}
}

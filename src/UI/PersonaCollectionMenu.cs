/*
 * Builds the community menu page that shows the player's own persona, cards for personae from
 * other players and from the Cyrotor domain, and buttons leading to the editors and to the G2G
 * site. PostLoad waits for the profile and listing services and adjusts the layout. Load and
 * Unload wire the buttons, while OnBeginShow and OnBeginHide attach service events only while the
 * menu is showing. Each of those events just calls Dirtyfy. Refresh then rebuilds the whole page
 * in order: the local persona block, then the domain-sorted lists, then the two card tables that
 * read those lists, then the G2G buttons.
 */
using System.Collections;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class PersonaCollectionMenu : CommunityMenu
	{
		/// <summary>
		/// The G2G button opens this address in the browser, and the copy button puts it on the
		/// clipboard and shows it in its confirmation message.
		/// </summary>
		public const string G22PersonaeSelectionURL = "https://personas.example/community/personas";

		[Header("PlayerPersona")]
		[SerializeField]
		private Cyrotor.UI.Renderers.UIAbstractImage localPersonaImage;

		[SerializeField]
		private Cyrotor.UI.Renderers.UILabel localPersonaName;

		[SerializeField]
		private Cyrotor.UI.Renderers.UILabel localPersonaQualityLabel;

		[SerializeField]
		private PersonaCollectionMenu_PersonaAttributesGroup localPersonaAttributes;

		[SerializeField]
		private Cyrotor.UI.Interactables.UIButton avatarEditorButton;

		[SerializeField]
		private Cyrotor.UI.Interactables.UIButton personaEditorButton;

		[SerializeField]
		private Cyrotor.UI.UITransform localPersonaGroup;

		[SerializeField]
		private Cyrotor.UI.UITransform localPersonaEmptyGroup;

		[SerializeField]
		private Cyrotor.UI.Interactables.UIButton createPersonaButton;

		[Header("Statistics")]
		[SerializeField]
		private Cyrotor.UI.UITransform statisticsGroup;

		[Header("Other Personae")]
		[SerializeField]
		private Cyrotor.UI.Interactables.UIButton connectToG2GButton;

		[SerializeField]
		private Cyrotor.UI.Interactables.UIButton gotoG2GButton;

		[SerializeField]
		private Cyrotor.UI.Interactables.UIButton copyG2GUrlButton;

		[SerializeField]
		private Cyrotor.UI.UITransform otherPlayersPersonaCardsTable;

		[SerializeField]
		private Cyrotor.UI.UITransform cyrotorPersonaCardsTable;

		[SerializeField]
		private PersonaCollectionMenu_PersonaCard personaCardSample;

		/// <summary>
		/// Refilled by CollectPersonaeByOrigin on each refresh with the entries whose domain is
		/// Other; the other-players table binds its first cards to these in order.
		/// </summary>
		private Cyrotor.Mercury.ListOfStruct<Cyrotor.Mercury.Persona.AvailablePersona> otherPlayersPersonae = new Cyrotor.Mercury.ListOfStruct<Cyrotor.Mercury.Persona.AvailablePersona>();

		/// <summary>
		/// Refilled by CollectPersonaeByOrigin on each refresh with the entries whose domain is
		/// Cyrotor, then bound in order to the Cyrotor card table.
		/// </summary>
		private Cyrotor.Mercury.ListOfStruct<Cyrotor.Mercury.Persona.AvailablePersona> cyrotorPersonae = new Cyrotor.Mercury.ListOfStruct<Cyrotor.Mercury.Persona.AvailablePersona>();

		/// <summary>
		/// Filled in place by TryFillLocalPersonaInfo and passed by reference to the attributes
		/// group, so each refresh reuses the same value.
		/// </summary>
		private Cyrotor.Mercury.Persona.PersonaInfo localPersonaInfo;

		/// <summary>
		/// Both services are set only after PostLoad has finished waiting for them and are cleared
		/// in PreUnload, so Refresh, OnBeginShow and OnBeginHide rely on running between those two
		/// points.
		/// </summary>
		private Cyrotor.Mercury.PlayerProfile.IPlayerProfileService playerProfileService;

		private Cyrotor.Mercury.PlayerProfile.IPersonaListingService personaListingService;

		internal override IEnumerator PostLoad()
		{
			yield return base.PostLoad();
			// The waits run one after another, so the layout changes below happen only after both
			// services are bound.
			yield return Cyrotor.Framework.Services.DoWaitForBindService<Cyrotor.Mercury.PlayerProfile.IPlayerProfileService>(delegate(Cyrotor.Mercury.PlayerProfile.IPlayerProfileService service)
			{
				playerProfileService = service;
			});
			yield return Cyrotor.Framework.Services.DoWaitForBindService<Cyrotor.Mercury.PlayerProfile.IPersonaListingService>(delegate(Cyrotor.Mercury.PlayerProfile.IPersonaListingService service)
			{
				personaListingService = service;
			});
			// The statistics group, the portrait's parent and the avatar editor button are hidden
			// here, and nothing in this class shows them again.
			statisticsGroup.UITransform.VisibleSelf = false;
			localPersonaImage.UITransform.Parent.VisibleSelf = false;
			avatarEditorButton.UITransform.VisibleSelf = false;
			// One anchor, taken from the name label's left anchor with an offset of 20, is given
			// to both the Description child and the name label so their left edges match. Find
			// needs a direct child named Description, otherwise GetComponent is called on null.
			Cyrotor.UI.UIBorderAnchor leftAnchor = localPersonaName.UITransform.LeftAnchor.SetOffset(20f);
			localPersonaGroup.transform.Find("Description").GetComponent<Cyrotor.UI.UITransform>().LeftAnchor = leftAnchor;
			localPersonaName.UITransform.LeftAnchor = leftAnchor;
			// Sixteen card slots are created ahead of time for studio personae.
			// RefreshCyrotorPersonae still asks for the exact count it needs.
			cyrotorPersonaCardsTable.ReserveChildren(16, personaCardSample.transform);
		}

		internal override void PreUnload()
		{
			personaListingService = null;
			playerProfileService = null;
			base.PreUnload();
		}

		protected override void Load()
		{
			// Every button is loaded before base.Load runs, and click handlers are attached only
			// afterwards. The create button shares the persona editor handler, so both open the
			// profile screen in persona edition.
			avatarEditorButton.LoadIfNecessary();
			personaEditorButton.LoadIfNecessary();
			createPersonaButton.LoadIfNecessary();
			connectToG2GButton.LoadIfNecessary();
			gotoG2GButton.LoadIfNecessary();
			copyG2GUrlButton.LoadIfNecessary();
			base.Load();
			avatarEditorButton.LeftClick += AvatarEditorButton_LeftClick;
			personaEditorButton.LeftClick += PersonaEditorButton_LeftClick;
			createPersonaButton.LeftClick += PersonaEditorButton_LeftClick;
			connectToG2GButton.LeftClick += ConnectToG2GButton_LeftClick;
			gotoG2GButton.LeftClick += GotoG2GButton_LeftClick;
			copyG2GUrlButton.LeftClick += CopyG2GUrlButton_LeftClick;
			// Links the attributes group to the quality label; Unload undoes this before it
			// removes the click handlers.
			localPersonaAttributes.Bind(localPersonaQualityLabel);
		}

		protected override void Unload()
		{
			localPersonaAttributes.Unbind();
			avatarEditorButton.LeftClick -= AvatarEditorButton_LeftClick;
			personaEditorButton.LeftClick -= PersonaEditorButton_LeftClick;
			createPersonaButton.LeftClick -= PersonaEditorButton_LeftClick;
			connectToG2GButton.LeftClick -= ConnectToG2GButton_LeftClick;
			gotoG2GButton.LeftClick -= GotoG2GButton_LeftClick;
			copyG2GUrlButton.LeftClick -= CopyG2GUrlButton_LeftClick;
			base.Unload();
		}

		protected override void Refresh()
		{
			base.Refresh();
			// Order matters here: CollectPersonaeByOrigin must run before the two table refreshes,
			// because they read the lists it has just rebuilt.
			RefreshLocalPersonaGroup();
			CollectPersonaeByOrigin();
			RefreshOtherPlayersPersonae();
			RefreshCyrotorPersonae();
			RefreshG2GButton();
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			// These subscriptions exist only between OnBeginShow and OnBeginHide, so a hidden menu
			// is not marked dirty; all four events go to one handler.
			playerProfileService.ConnexionUpdated += PlayerProfileService_ConnectionOrProfileUpdated;
			playerProfileService.PlayerPersonaPosted += PlayerProfileService_ConnectionOrProfileUpdated;
			playerProfileService.PlayerPersonaGot += PlayerProfileService_ConnectionOrProfileUpdated;
			personaListingService.PersonaeGot += PlayerProfileService_ConnectionOrProfileUpdated;
		}

		protected override void OnBeginHide(bool instant)
		{
			playerProfileService.ConnexionUpdated -= PlayerProfileService_ConnectionOrProfileUpdated;
			playerProfileService.PlayerPersonaPosted -= PlayerProfileService_ConnectionOrProfileUpdated;
			playerProfileService.PlayerPersonaGot -= PlayerProfileService_ConnectionOrProfileUpdated;
			personaListingService.PersonaeGot -= PlayerProfileService_ConnectionOrProfileUpdated;
			base.OnBeginHide(instant);
		}

		private void RefreshLocalPersonaGroup()
		{
			// The local persona is shown only when the fill succeeds and the attributes group then
			// reports at least one attribute. For example, a filled persona with no attributes
			// still shows the empty group with its create button. When the fill fails, the name
			// and attributes are left untouched and the &= keeps the result false.
			bool showLocalPersona = Cyrotor.Mercury.UI.Helpers.OutgameUtils.PlayerProfile.TryFillLocalPersonaInfo(ref localPersonaInfo);
			if (showLocalPersona)
			{
				localPersonaAttributes.Refresh(ref localPersonaInfo);
				localPersonaName.Text = Cyrotor.Framework.Application.UserName;
			}
			showLocalPersona &= localPersonaAttributes.HasAnyAttribute;
			localPersonaGroup.VisibleSelf = showLocalPersona;
			localPersonaEmptyGroup.VisibleSelf = !showLocalPersona;
		}

		private void CollectPersonaeByOrigin()
		{
			// A new list is filled on each call and then split into the two fields, which are
			// cleared first so entries from an earlier refresh do not remain.
			Cyrotor.Mercury.ListOfStruct<Cyrotor.Mercury.Persona.AvailablePersona> availablePersonae = new Cyrotor.Mercury.ListOfStruct<Cyrotor.Mercury.Persona.AvailablePersona>();
			personaListingService.FillAvailablePersona(availablePersonae, true);
			otherPlayersPersonae.Clear();
			cyrotorPersonae.Clear();
			for (int i = 0; i < availablePersonae.Length; i++)
			{
				ref Cyrotor.Mercury.Persona.AvailablePersona persona = ref availablePersonae.Data[i];
				// Entries with any failure flag are logged and left out of both lists, so the
				// cards in this menu never get the failure prefix.
				if (persona.FailureFlags != 0)
				{
					Cyrotor.Diagnostics.LogWarning($"Persona {persona.Name} has failure flags {persona.FailureFlags}.");
					continue;
				}
				Cyrotor.Mercury.Persona.PersonaSummary.PersonaDomain domain = persona.PersonaSummary.Key.Domain;
				// Each listed case continues the loop, so only a domain value not listed here
				// reaches the error log below. Local entries are skipped because the player's own
				// persona has its own group.
				switch (domain)
				{
				case Cyrotor.Mercury.Persona.PersonaSummary.PersonaDomain.Local:
					continue;
				case Cyrotor.Mercury.Persona.PersonaSummary.PersonaDomain.Other:
					otherPlayersPersonae.Add(ref persona);
					continue;
				case Cyrotor.Mercury.Persona.PersonaSummary.PersonaDomain.Cyrotor:
					cyrotorPersonae.Add(ref persona);
					continue;
				}
				Cyrotor.Diagnostics.LogError($"Persona {persona.Name} has invalid domain {persona.PersonaSummary.Key.Domain}.");
			}
		}

		private void RefreshOtherPlayersPersonae()
		{
			// Cards are matched to personae by index: with 3 personae and 5 cards, cards 0 to 2
			// are bound and cards 3 and 4 are unbound. The indexing needs at least as many cards
			// found as personae once ReserveChildren has run.
			otherPlayersPersonaCardsTable.ReserveChildren(otherPlayersPersonae.Length, personaCardSample.transform);
			PersonaCollectionMenu_PersonaCard[] personaCards = otherPlayersPersonaCardsTable.GetComponentsInChildren<PersonaCollectionMenu_PersonaCard>();
			for (int i = 0; i < otherPlayersPersonae.Length; i++)
			{
				personaCards[i].Bind(ref otherPlayersPersonae.Data[i]);
			}
			for (int j = otherPlayersPersonae.Length; j < personaCards.Length; j++)
			{
				personaCards[j].Unbind();
			}
			// Unlike the Cyrotor table, this table is hidden entirely when no other player's
			// persona is listed.
			otherPlayersPersonaCardsTable.VisibleSelf = otherPlayersPersonae.Length > 0;
		}

		private void RefreshCyrotorPersonae()
		{
			cyrotorPersonaCardsTable.ReserveChildren(cyrotorPersonae.Length, personaCardSample.transform);
			PersonaCollectionMenu_PersonaCard[] personaCards = cyrotorPersonaCardsTable.GetComponentsInChildren<PersonaCollectionMenu_PersonaCard>();
			for (int i = 0; i < cyrotorPersonae.Length; i++)
			{
				personaCards[i].Bind(ref cyrotorPersonae.Data[i]);
			}
			for (int j = cyrotorPersonae.Length; j < personaCards.Length; j++)
			{
				personaCards[j].Unbind();
			}
		}

		private void RefreshG2GButton()
		{
			// Only the Connected status shows the G2G button; any other status shows the connect
			// button instead. The copy button is always hidden here, though its click handler
			// stays attached.
			bool isConnected = playerProfileService.ConnectionStatus == Cyrotor.Mercury.PlayerProfile.PlayerProfileConnectionStatus.Connected;
			connectToG2GButton.UITransform.VisibleSelf = !isConnected;
			gotoG2GButton.UITransform.VisibleSelf = isConnected;
			copyG2GUrlButton.UITransform.VisibleSelf = false;
		}

		private void AvatarEditorButton_LeftClick(Cyrotor.UI.Interactables.IUIButton button)
		{
			// The community screen is hidden before the profile screen is requested in avatar
			// edition mode.
			Cyrotor.Mercury.UI.Helpers.WindowsUtils.HideWindow<CommunityScreen>();
			ProfileScreen.RequestShow(ProfileScreen.ProfileScreenMode.AvatarEdition);
		}

		private void PersonaEditorButton_LeftClick(Cyrotor.UI.Interactables.IUIButton button)
		{
			Cyrotor.Mercury.UI.Helpers.WindowsUtils.HideWindow<CommunityScreen>();
			ProfileScreen.RequestShow(ProfileScreen.ProfileScreenMode.PersonaEdition);
		}

		private void ConnectToG2GButton_LeftClick(Cyrotor.UI.Interactables.IUIButton button)
		{
			Cyrotor.Mercury.UI.Helpers.WindowsUtils.ShowWindow<G2GConnectionScreen>();
		}

		private void GotoG2GButton_LeftClick(Cyrotor.UI.Interactables.IUIButton button)
		{
			UnityEngine.Application.OpenURL(G22PersonaeSelectionURL);
		}

		private void CopyG2GUrlButton_LeftClick(Cyrotor.UI.Interactables.IUIButton button)
		{
			// Copies the URL to the system clipboard, then shows a modal confirmation. Its
			// description inserts the URL as a parameter that is not localized, and its single OK
			// button is marked as the dismiss choice.
			GUIUtility.systemCopyBuffer = G22PersonaeSelectionURL;
			MessageModalWindow.Message message = default(MessageModalWindow.Message);
			message.Title = "%URLCopiedToClipboardMessageBoxConfirmationTitle";
			message.Description = Utils.TextUtils.StartLocalize("%URLCopiedToClipboardMessageBoxConfirmationDescription").AddParam(new Utils.TranslateString(G22PersonaeSelectionURL, localized: false)).Translate("Copied URL {0} to clipboard.");
			message.Buttons = new MessageBoxButton.Data[1]
			{
				new MessageBoxButton.Data(MessageBox.Choice.Ok, null, isDismiss: true)
			};
			MessageModalWindow.ShowMessage(message);
		}

		private void PlayerProfileService_ConnectionOrProfileUpdated(Cyrotor.Mercury.HttpRequest.ResponseState responseState)
		{
			// The response state is ignored; any of the four subscribed events just marks the menu
			// for a full Refresh.
			Dirtyfy();
		}
	}
}

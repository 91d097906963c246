/*
 * Drives the lobby screen's session settings panel. It copies the current session's state into its
 * controls and turns user input back into session changes. The owning lobby screen calls PostLoad
 * to bind the lobby type list and the starting era option, SetSession to attach a session, and
 * Refresh to bring the controls in line with that session. PreUnload undoes the bindings. Handlers
 * subscribed in Load write session metadata, change the slot count through the lobby screen, or
 * reopen the session with another lobby type, and exceptions from reopening go to one of two
 * handlers.
 */
using System;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.DigitalDistribution;
using Cyrotor.Framework.Matchmaking;
using Cyrotor.Framework.Runtime;
using Cyrotor.Graphics.Rendering;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Options;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.Session;
using Cyrotor.Mercury.UI;
using Cyrotor.Photon;
using Cyrotor.UI;
using Cyrotor.UI.Animations.Scene;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public partial class LobbyScreen_SessionPanel : UIComponent
	{
		[SerializeField]
		private UIButton renameSessionButton;

		[SerializeField]
		private UITextField sessionNameTextField;

		[SerializeField]
		private UITransform slotsCountGroup;

		[SerializeField]
		private UITextField slotsCountTextField;

		[SerializeField]
		private UIButton slotsCountMinusButton;

		[SerializeField]
		private UIButton slotsCountPlusButton;

		[SerializeField]
		private DropListOptionItem startingEraDropListOptionItem;

		[SerializeField]
		private UITransform lobbyIdGroup;

		[SerializeField]
		private UILabel lobbyIdLabel;

		[SerializeField]
		private UIAnimatorComponent lobbyIdCopiedAnimation;

		[SerializeField]
		private UIButton lobbyIdCopyButton;

		[SerializeField]
		private UIToggle singleplayerToggle;

		[SerializeField]
		private UIToggle multiplayerToggle;

		[SerializeField]
		private UIButton inviteButton;

		[SerializeField]
		private UIToggle enableCrossplay;

		[SerializeField]
		private UIToggle allowSpectatorToggle;

		[SerializeField]
		private UIDropList lobbyTypeDropList;

		/// <summary>
		/// Owning screen, set in PostLoad and cleared in PreUnload. It answers the save and map
		/// checks and applies slot count changes.
		/// </summary>
		private LobbyScreen lobbyScreen;

		/// <summary>
		/// Only SetSession assigns this. Refresh returns early when it is null, but the other
		/// refresh methods and most handlers read it without a check.
		/// </summary>
		private Cyrotor.Mercury.Session.Session session;

		internal void PostLoad(LobbyScreen lobbyScreen, IGameOptionsService gameOptionService)
		{
			// The field must be set before LoadGameOptions, because that call passes lobbyScreen
			// into the starting era item's Bind.
			this.lobbyScreen = lobbyScreen;
			LoadGameOptions(gameOptionService);
			// Entries are the enum values in order, and Crossplay is preselected.
			// MultiplayerToggle_Switch later reads this selection as the lobby type to reopen
			// with.
			lobbyTypeDropList.Bind(Enum.GetValues(typeof(LobbyType)));
			lobbyTypeDropList.SelectEntry(LobbyType.Crossplay);
		}

		internal void PreUnload()
		{
			// Unbinding happens before lobbyScreen is cleared, so the option item never holds a
			// screen this panel has already dropped.
			lobbyTypeDropList.Unbind();
			UnloadGameOptions();
			lobbyScreen = null;
		}

		internal void LoadGameOptions(IGameOptionsService gameOptionService)
		{
			// The starting era item is shown only when the application version's Accessibility
			// value, cast to int, is at most 1. When it is hidden, it is never bound, and
			// RefreshStartingEraDropList skips it.
			startingEraDropListOptionItem.UITransform.VisibleSelf = (int)Application.Version.Accessibility <= 1;
			if (startingEraDropListOptionItem.UITransform.VisibleSelf)
			{
				IGameOption option = gameOptionService.GetOption(GameOptionsManager.StartingEraOptionName);
				OptionUIMapper optionUIMapper = Utils.DataUtils.GetUIMapper<OptionUIMapper>(GameOptionsManager.StartingEraOptionName);
				startingEraDropListOptionItem.Bind(option, optionUIMapper, lobbyScreen);
			}
		}

		internal void UnloadGameOptions()
		{
			startingEraDropListOptionItem.Unbind();
		}

		internal void SetSession(Cyrotor.Mercury.Session.Session session)
		{
			this.session = session;
		}

		/// <summary>
		/// Runs each per-control refresh against the current session, and does nothing until
		/// SetSession has supplied one.
		/// </summary>
		internal void Refresh()
		{
			if (session == null)
			{
				return;
			}
			RefreshSessionNameTextField();
			RefreshSlotsCountTextFieldAndButtons();
			RefreshStartingEraDropList();
			RefreshSingleplayerMultiplayerToggles();
			RefreshLobbyId();
			RefreshInviteButton();
			RefreshEnableCrossplayToggle();
			RefreshAllowSpectatorToggle();
			RefreshLobbyTypeDropList(null);
			// If no copy animation is playing, it is snapped to its end state so the "copied"
			// feedback does not linger in a partial state. A copy in progress is left to finish.
			if (!lobbyIdCopiedAnimation.InProgress)
			{
				lobbyIdCopiedAnimation.ResetToEnd(true);
			}
		}

		internal void RefreshSessionNameTextField()
		{
			// This method also sets whether the slot count group is interactive: only for a host
			// that is not playing a multiplayer save.
			slotsCountGroup.InteractiveSelf = session.IsHosting && !lobbyScreen.IsMultiplayerSave;
			renameSessionButton.UITransform.VisibleSelf = session.IsHosting;
			sessionNameTextField.Focusable = session.IsHosting;
			sessionNameTextField.UITransform.InteractiveSelf = session.IsHosting;
			// The session name is stored in session metadata under "sn". The text field, the
			// cancel handler and the focus loss handler all read or write that key.
			sessionNameTextField.ReplaceText(session.Metadata.GetMetadata("sn"));
		}

		internal void RefreshSlotsCountTextFieldAndButtons()
		{
			// Slots are editable only by a host, outside a multiplayer save and before a map is
			// selected. When they are not editable, the minus and plus buttons are hidden.
			bool canEditSlots = session.IsHosting && !lobbyScreen.IsMultiplayerSave && !lobbyScreen.IsMapSelected;
			slotsCountTextField.UITransform.InteractiveSelf = canEditSlots;
			slotsCountTextField.ReplaceText(session.Slots.Count.ToString());
			slotsCountMinusButton.UITransform.VisibleSelf = canEditSlots;
			// The valid range is 2 to LobbyScreen.MaxLobbySlots, matching the clamp in the slot
			// handlers. At 2 slots the minus button stays visible but is not interactive.
			slotsCountMinusButton.UITransform.InteractiveSelf = session.Slots.Count > 2;
			slotsCountPlusButton.UITransform.VisibleSelf = canEditSlots;
			slotsCountPlusButton.UITransform.InteractiveSelf = session.Slots.Count < LobbyScreen.MaxLobbySlots;
		}

		internal void RefreshStartingEraDropList()
		{
			if (startingEraDropListOptionItem.UITransform.VisibleSelf)
			{
				startingEraDropListOptionItem.Refresh();
				startingEraDropListOptionItem.UITransform.InteractiveSelf = session.IsHosting && !lobbyScreen.IsMultiplayerSave;
			}
		}

		internal void RefreshSingleplayerMultiplayerToggles()
		{
			singleplayerToggle.UITransform.InteractiveSelf = session.IsHosting;
			singleplayerToggle.State = !session.IsMultiplayerGame;
			multiplayerToggle.UITransform.InteractiveSelf = session.IsHosting;
			multiplayerToggle.State = session.IsMultiplayerGame;
		}

		internal void RefreshLobbyId()
		{
			bool isMultiplayerGame = session.IsMultiplayerGame;
			lobbyIdGroup.VisibleSelf = isMultiplayerGame;
			if (isMultiplayerGame)
			{
				// The label shows the lobby's network identifier, which is the same value
				// LobbyIdCopyButton_LeftClick copies and the invite overlay receives.
				lobbyIdLabel.Text = session.Lobby.NetworkIdentifier.ToString();
			}
		}

		internal void RefreshInviteButton()
		{
			inviteButton.UITransform.VisibleSelf = session.IsMultiplayerGame;
			if (inviteButton.UITransform.VisibleSelf)
			{
				inviteButton.UITransform.InteractiveSelf = session.IsHosting;
			}
		}

		internal void RefreshEnableCrossplayToggle()
		{
			// The crossplay toggle is hidden here on every refresh.
			enableCrossplay.UITransform.VisibleSelf = false;
			if (enableCrossplay.UITransform.VisibleSelf)
			{
				enableCrossplay.UITransform.InteractiveSelf = session.IsHosting;
			}
		}

		internal void RefreshAllowSpectatorToggle()
		{
			allowSpectatorToggle.UITransform.VisibleSelf = session.IsMultiplayerGame;
			if (allowSpectatorToggle.UITransform.VisibleSelf)
			{
				allowSpectatorToggle.UITransform.InteractiveSelf = session.IsHosting;
				allowSpectatorToggle.State = session.Metadata.GetMetadata<bool>("AllowSpectator");
			}
		}

		/// <summary>
		/// If a name is given, it is parsed as a LobbyType. Otherwise the session lobby's current
		/// type is used.
		/// </summary>
		internal void RefreshLobbyTypeDropList(string lobbyTypeAsString = null)
		{
			lobbyTypeDropList.UITransform.VisibleSelf = session.IsMultiplayerGame;
			if (lobbyTypeDropList.UITransform.VisibleSelf)
			{
				lobbyTypeDropList.UITransform.InteractiveSelf = session.IsHosting;
				LobbyType value;
				if (!string.IsNullOrEmpty(lobbyTypeAsString))
				{
					// If parsing fails, TryParse leaves value at the enum's default, and that
					// value is selected.
					Enum.TryParse<LobbyType>(lobbyTypeAsString, out value);
				}
				else
				{
					value = session.Lobby.LobbyType;
				}
				// This relies on each entry's index in the drop list equaling its LobbyType value,
				// because the list was bound from Enum.GetValues.
				lobbyTypeDropList.SelectIndex((int)value);
			}
		}

		internal void StartSessionRename()
		{
			sessionNameTextField.Focus();
		}

		protected override void Load()
		{
			renameSessionButton.LoadIfNecessary();
			sessionNameTextField.LoadIfNecessary();
			slotsCountTextField.LoadIfNecessary();
			slotsCountMinusButton.LoadIfNecessary();
			slotsCountPlusButton.LoadIfNecessary();
			singleplayerToggle.LoadIfNecessary();
			multiplayerToggle.LoadIfNecessary();
			inviteButton.LoadIfNecessary();
			enableCrossplay.LoadIfNecessary();
			allowSpectatorToggle.LoadIfNecessary();
			lobbyTypeDropList.LoadIfNecessary();
			lobbyIdCopyButton.LoadIfNecessary();
			// Child controls load before the base load. Events are attached only afterwards, and
			// Unload detaches them all before calling base.Unload.
			base.Load();
			// Each entry is rendered by BindLobbyTypeDropListItem.
			lobbyTypeDropList.Configure(BindLobbyTypeDropListItem, null);
			renameSessionButton.LeftClick += RenameSessionButton_LeftClick;
			sessionNameTextField.TextCancellation += SessionNameTextField_TextCancellation;
			sessionNameTextField.FocusGain += SessionNameTextField_FocusGain;
			sessionNameTextField.FocusLoss += SessionNameTextField_FocusLoss;
			slotsCountTextField.TextValidation += SlotsCountTextField_TextValidation;
			slotsCountMinusButton.LeftClick += SlotsCountMinusButton_LeftClick;
			slotsCountPlusButton.LeftClick += SlotsCountPlusButton_LeftClick;
			singleplayerToggle.Switch += SingleplayerToggle_Switch;
			multiplayerToggle.Switch += MultiplayerToggle_Switch;
			enableCrossplay.Switch += EnableCrossplay_Switch;
			allowSpectatorToggle.Switch += AllowSpectatorToggle_Switch;
			lobbyTypeDropList.SelectionChange += LobbyTypeDropList_SelectionChange;
			lobbyIdCopyButton.LeftClick += LobbyIdCopyButton_LeftClick;
			inviteButton.LeftClick += InviteButton_LeftClick;
		}

		protected override void Unload()
		{
			lobbyIdCopyButton.LeftClick -= LobbyIdCopyButton_LeftClick;
			renameSessionButton.LeftClick -= RenameSessionButton_LeftClick;
			sessionNameTextField.TextCancellation -= SessionNameTextField_TextCancellation;
			sessionNameTextField.FocusGain -= SessionNameTextField_FocusGain;
			sessionNameTextField.FocusLoss -= SessionNameTextField_FocusLoss;
			slotsCountTextField.TextValidation -= SlotsCountTextField_TextValidation;
			slotsCountMinusButton.LeftClick -= SlotsCountMinusButton_LeftClick;
			slotsCountPlusButton.LeftClick -= SlotsCountPlusButton_LeftClick;
			singleplayerToggle.Switch -= SingleplayerToggle_Switch;
			multiplayerToggle.Switch -= MultiplayerToggle_Switch;
			enableCrossplay.Switch -= EnableCrossplay_Switch;
			allowSpectatorToggle.Switch -= AllowSpectatorToggle_Switch;
			lobbyTypeDropList.SelectionChange -= LobbyTypeDropList_SelectionChange;
			inviteButton.LeftClick -= InviteButton_LeftClick;
			base.Unload();
		}

		private void BindLobbyTypeDropListItem(UITransform item, object entry)
		{
			DropListItemText dropListItem = item.GetComponent<DropListItemText>();
			string lobbyTypeName = ((LobbyType)entry).ToString();
			// Title and tooltip text come from a UI mapper keyed "NewGameScreenLobbyType" plus the
			// enum name, for example "NewGameScreenLobbyTypePublic" for LobbyType.Public.
			UIMapper lobbyTypeUIMapper = Utils.DataUtils.GetUIMapper(new StaticString("NewGameScreenLobbyType" + lobbyTypeName));
			dropListItem.Label.Text = lobbyTypeUIMapper.Title;
			if (dropListItem.Tooltip != null)
			{
				dropListItem.Tooltip.Message = lobbyTypeUIMapper.Description;
			}
		}

		/// <summary>
		/// Used when switching to singleplayer. It logs the failure and leaves for the out-of-game
		/// state with a popup showing the exception.
		/// </summary>
		private void RuntimeExceptionHandler(object sender, CoroutineExceptionEventArgs e)
		{
			Diagnostics.LogException(e.Exception);
			Services.GetService<IRuntimeService>().Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_OutGame), new ExceptionPopup(e.Exception));
		}

		/// <summary>
		/// Used for reopens that choose a lobby type. The exception is matched by its full type
		/// name: a Photon client connect failure is ignored, and other unknown types fall through
		/// to the out-of-game state with an exception popup.
		/// </summary>
		private void RuntimeExceptionHandler_Reopen_LobbyTypeOfMultiplayer(object sender, CoroutineExceptionEventArgs e)
		{
			string fullName = e.Exception.GetType().FullName;
			if (fullName != null)
			{
				switch (fullName)
				{
				case "Cyrotor.Photon.PhotonClientConnectException":
					return;
				case "Cyrotor.Framework.Session.SessionOpenException":
					// A failed open refreshes the invite button, lobby type list and mode toggles
					// from the session as it now stands, then tells the user to check their
					// network.
					RefreshInviteButton();
					RefreshLobbyTypeDropList(null);
					RefreshSingleplayerMultiplayerToggles();
					MessageModalWindow.ShowMessage(new MessageModalWindow.Message
					{
						Title = "%UIGameClientStateDisconnectedTitle",
						Description = "%CheckYourInternetNetworkConnection",
						Buttons = new MessageBoxButton.Data[]
						{
							new MessageBoxButton.Data(MessageBox.Choice.Ok, null, true)
						}
					});
					return;
				}
			}
			Services.GetService<IRuntimeService>().Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_OutGame), new ExceptionPopup(e.Exception));
		}

		private void RenameSessionButton_LeftClick(IUIButton renameSessionButton)
		{
			sessionNameTextField.Focus();
		}

		private void SessionNameTextField_TextCancellation(IUITextField sessionNameTextField, string text)
		{
			// Cancelling an edit discards the typed text and shows the stored "sn" name again.
			this.sessionNameTextField.ReplaceText(session.Metadata.GetMetadata("sn"));
		}

		private void SessionNameTextField_FocusGain(IUIControl sessionNameTextField)
		{
			if (session.IsHosting)
			{
				// While a host edits the name, the rename button is hidden. It becomes visible
				// again on focus loss.
				renameSessionButton.UITransform.VisibleSelf = false;
			}
		}

		private void SessionNameTextField_FocusLoss(IUIControl sessionNameTextField)
		{
			// Whatever the field holds on losing focus becomes the session name. A cancel that
			// restored the stored text just writes the same value back.
			session.Metadata.SetMetadata("sn", this.sessionNameTextField.Text);
			// The button is made visible whether or not the session is hosting.
			renameSessionButton.UITransform.VisibleSelf = true;
		}

		/// <summary>
		/// Non-numeric text is ignored. A number is clamped first, so "0" becomes SetSlotCount(2),
		/// and values above MaxLobbySlots become MaxLobbySlots.
		/// </summary>
		private void SlotsCountTextField_TextValidation(IUITextField slotsCountTextField, string text)
		{
			int slotCount = default(int);
			if (int.TryParse(text, out slotCount))
			{
				slotCount = Mathf.Clamp(slotCount, 2, LobbyScreen.MaxLobbySlots);
				lobbyScreen.SetSlotCount(slotCount);
			}
		}

		private void SlotsCountMinusButton_LeftClick(IUIButton slotsCountMinusButton)
		{
			// The same clamp applies to the button. With 2 slots, 1 clamps back to 2, so
			// SetSlotCount(2) is called.
			int slotCount = Mathf.Clamp(session.Slots.Count - 1, 2, LobbyScreen.MaxLobbySlots);
			lobbyScreen.SetSlotCount(slotCount);
		}

		private void SlotsCountPlusButton_LeftClick(IUIButton slotsCountPlusButton)
		{
			int slotCount = Mathf.Clamp(session.Slots.Count + 1, 2, LobbyScreen.MaxLobbySlots);
			lobbyScreen.SetSlotCount(slotCount);
		}

		private void SingleplayerToggle_Switch(IUIToggle singleplayerToggle, bool state)
		{
			// Only an opened session is reopened. The multiplayer toggle is cleared first so the
			// two toggles do not both stay on.
			if (session != null && session.IsOpened)
			{
				multiplayerToggle.State = false;
				session.Reopen(RuntimeExceptionHandler);
			}
		}

		private void MultiplayerToggle_Switch(IUIToggle multiplayerToggle, bool state)
		{
			if (session != null && session.IsOpened)
			{
				singleplayerToggle.State = false;
				// The lobby type comes from the current drop list entry, which is Crossplay unless
				// the user or a refresh changed it.
				LobbyType lobbyType = (LobbyType)lobbyTypeDropList.SelectedEntry;
				session.Reopen(lobbyType, RuntimeExceptionHandler_Reopen_LobbyTypeOfMultiplayer);
			}
		}

		private void InviteButton_LeftClick(IUIButton inviteButton = null)
		{
			IInvitationsService service = Services.GetService<IInvitationsService>();
			// The overlay opens only if an invitations service is registered. Otherwise the click
			// does nothing.
			if (service != null)
			{
				service.ShowMultiplayerInviteOverlay(session.Lobby.NetworkIdentifier);
			}
		}

		private void EnableCrossplay_Switch(IUIToggle enableCrossplayToggle, bool state)
		{
			// Only the host of an opened session changes the lobby: it reopens as a crossplay
			// lobby, or as a public one when crossplay is turned off.
			if (session != null && session.IsOpened && session.IsHosting)
			{
				LobbyType lobbyType = state ? LobbyType.Crossplay : LobbyType.Public;
				session.Reopen(lobbyType, RuntimeExceptionHandler_Reopen_LobbyTypeOfMultiplayer);
			}
		}

		private void AllowSpectatorToggle_Switch(IUIToggle allowSpectatorToggle, bool state)
		{
			// The flag lives in session metadata under "AllowSpectator", the key
			// RefreshAllowSpectatorToggle reads back.
			session.Metadata.SetMetadata("AllowSpectator", state);
		}

		private void LobbyTypeDropList_SelectionChange(IUIDropList lobbyTypeDropList, int index)
		{
			// The type is taken from the list's own SelectedIndex rather than the index argument,
			// under the same rule that the index equals the LobbyType value. The session is
			// reopened without checking IsOpened or IsHosting.
			LobbyType lobbyType = (LobbyType)this.lobbyTypeDropList.SelectedIndex;
			session.Reopen(lobbyType, RuntimeExceptionHandler_Reopen_LobbyTypeOfMultiplayer);
		}

		private void LobbyIdCopyButton_LeftClick(IUIButton source)
		{
			// The identifier goes to the system clipboard. The animation then restarts from its
			// beginning so each copy replays the feedback.
			GUIUtility.systemCopyBuffer = session.Lobby.NetworkIdentifier.ToString();
			lobbyIdCopiedAnimation.ResetToBeginning(true);
			lobbyIdCopiedAnimation.Play();
		}
	}
}

/*
 * Shows one lobby session slot: its title, empire colour and symbol, avatar picture, persona or
 * player banner, and the settings, lock, join, kick and ready controls. Bind stores the slot,
 * session, screen and slots panel, looks up the avatar picture and profile slot services, then
 * calls Refresh, which recomputes every widget from the slot and session. Refresh and most
 * handlers dereference the slot and session without null checks, so they need a prior Bind; Unbind
 * clears those references. Handlers are attached in Load and detached in Unload, and most of them
 * send encoded chat requests through the session rather than changing the slot directly. Avatar
 * pictures may not be ready at once, so RefreshAvatar starts a request and SpecificUpdate polls it
 * until the texture arrives.
 */
using System;
using Cyrotor.Framework;
using Cyrotor.Framework.DigitalDistribution;
using Cyrotor.Framework.Session;
using Cyrotor.Graphics.Texture;
using Cyrotor.Mercury.Avatar;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Persona;
using Cyrotor.Mercury.PlayerProfile;
using Cyrotor.Mercury.Session;
using Cyrotor.Mercury.Terrain.Avatar;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Wwise.Audio;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;
using AvatarSummary = Cyrotor.Mercury.Avatar.AvatarSummary;
using ChatEncoding = Cyrotor.Mercury.Session.ChatEncoding;


namespace Cyrotor.Mercury.UI
{
    public class LobbySlot : UIPanel
    {

        #region NestedTypes

        #endregion

        #region Exposed fields (might be referenced by other classes)

        #endregion

        #region Exposed properties (might be referenced by other classes)

        public SessionSlot SessionSlot { get { return this.sessionSlot; } }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, the slot, user and session null checks guard
        /// both cases: outside multiplayer the host is the local player's slot, and in multiplayer
        /// it is the slot whose user's network identifier equals the lobby owner's.
        /// </summary>
        internal bool IsHost
        {
            get
            {
                return this.sessionSlot != null && this.sessionSlot.AssignedUser != null && this.session != null &&
                    (!this.session.IsMultiplayerGame && this.IsSlotOfLocalPlayer
                    ||
                    this.session.Lobby != null && this.sessionSlot.AssignedUser.NetworkIdentifier == this.session.Lobby.LobbyOwner.NetworkIdentifier);
            }
        }

        /// <summary>
        /// False whenever the slot, the session or the session's local member is missing; otherwise
        /// compares the assigned user with the local member using ==.
        /// </summary>
        internal bool IsSlotOfLocalPlayer
        {
            get
            {
                return this.sessionSlot != null && this.session != null && this.session.LocalMember != null && this.sessionSlot.AssignedUser == this.session.LocalMember;
            }
        }

        /// <summary>
        /// Order matters: a hosting session editing an AI slot returns true before the metadata
        /// checks, so AI slots stay editable even when LoadingGame or PlayingGame is set. In
        /// multiplayer either flag blocks every other slot. Otherwise only the local member's own
        /// slot is editable.
        /// </summary>
        private bool IsEditable
        {
            get 
            {
                if (this.sessionSlot == null || this.session == null)
                {
                    return false;
                }

                if (this.session.IsHosting && !this.sessionSlot.IsHuman)
                {
                    return true;
                }
                else if (this.session.IsMultiplayerGame)
                {
                    if (this.session.Metadata.GetMetadata<bool>("LoadingGame"))
                    {
                        return false;
                    }

                    if (this.session.Metadata.GetMetadata<bool>("PlayingGame"))
                    {
                        return false;
                    }
                }

                return this.sessionSlot.AssignedUser == this.session.LocalMember;
            }
        }

        /// <summary>
        /// Unlike IsEditable this has no null checks, so it needs a bound slot and session; it is
        /// true only for AI slots in a multiplayer game that this session hosts.
        /// </summary>
        private bool IsEditableAI
        {
            get
            {
                return this.session.IsMultiplayerGame && !this.sessionSlot.IsHuman && this.session.IsHosting;
            }
        }

        /// <summary>
        /// Decides whether RefreshAvatar must request a new picture. A session summary without
        /// element keys never counts as changed. A version mismatch, a shown summary with no keys
        /// yet (the first refresh), a length mismatch or any differing key counts as changed.
        /// Example: both at version 3 with keys [a,b] shown and [a,c] in the session returns true
        /// at i = 1.
        /// </summary>
        private bool HasAvatarSummaryChanged
        {
            get
            {
                AvatarSummary sessionAvatarSummaryRef = this.sessionSlot.AvatarSummary;
                if (sessionAvatarSummaryRef.ElementKeyBySlots == null)
                {
                    return false;
                }

                if (this.shownAvatarSummary.Version != sessionAvatarSummaryRef.Version)
                {
                    return true;
                }

                if (this.shownAvatarSummary.ElementKeyBySlots == null)
                {
                    return true;
                }

                int newLength = this.shownAvatarSummary.ElementKeyBySlots.Length;
                if (newLength != sessionAvatarSummaryRef.ElementKeyBySlots.Length)
                {
                    return true;
                }

                for (int i = 0; i < newLength; i++)
                {
                    if (this.shownAvatarSummary.ElementKeyBySlots[i] != sessionAvatarSummaryRef.ElementKeyBySlots[i])
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        #endregion

        #region Exposed methods (might be called by other classes)

        /// <summary>
        /// Services are looked up on every bind, and Refresh runs immediately so the widgets match
        /// the new slot.
        /// </summary>
        public void Bind(SessionSlot sessionSlot, Cyrotor.Mercury.Session.Session session, LobbyScreen lobbyScreen, LobbyScreen_LobbySlotsPanel lobbySlotsPanel)
        {
            this.sessionSlot = sessionSlot;
            this.session = session;
            this.lobbyScreen = lobbyScreen;
            this.lobbySlotsPanel = lobbySlotsPanel;
            this.avatarPictureService = Services.GetService<IAvatarPictureService>();
            this.profileSlotController = Services.GetService<IPlayerProfileSlotController>();

            this.Refresh();
        }

        /// <summary>
        /// After this, Refresh and the click handlers would dereference null; OnBeginShow hides a
        /// panel found unbound.
        /// </summary>
        public void Unbind()
        {
            this.sessionSlot = null;
            this.session = null;
            this.lobbyScreen = null;
            this.lobbySlotsPanel = null;
            this.avatarPictureService = null;
            this.profileSlotController = null;
        }

        #endregion

        #region Protected / Private fields

        /// <summary>
        /// Handle of the open kick confirmation window, or -1 when none is tracked; set by
        /// KickButton_LeftClick and reset when Refresh cancels the window.
        /// </summary>
        private int kickWindowHandle = -1;

        [SerializeField]
        private UILabel title;

        [SerializeField]
        private UITransform localPlayerBackgroundAndBorder;

        [SerializeField]
        private UITransform otherPlayerBackground;

        [SerializeField]
        private UISquircleImage coloredBackground;

        [SerializeField]
        private UIImage symbolImage;

        [SerializeField]
        private UIImage avatarImage;

        [SerializeField]
        private UIShowable avatarShowable;

        [SerializeField]
        private RoundButton settingsButton;

        [SerializeField]
        private UITransform personaBanner;

        [SerializeField]
        private UILabel personaName;

        [SerializeField]
        private UIButton previousPersonaButton;

        [SerializeField]
        private UIButton nextPersonaButton;

        [SerializeField]
        private UITransform playerBanner;

        [SerializeField]
        private UIImage playerStoreIcon;

        [SerializeField]
        private UILabel playerName;

        [SerializeField]
        private UIButton kickButton;

        [SerializeField]
        private UIToggle lockToggle;

        [SerializeField]
        private UIButton joinButton;

        [SerializeField]
        private UIToggle readyUnreadyToggle;

        [SerializeField]
        private UITransform readyBanner;

        [SerializeField]
        private UIShowable loadingAvatarShowable;

        [SerializeField]
        private UITransform deathOverlay;

        /// <summary>
        /// Posted when the local slot's ready toggle turns on or when a remote human's ready banner
        /// appears.
        /// </summary>
        [Header("Audio Events")]
        [SerializeField]
        private AudioEventHandleReference readyAudioHandle = null;

        private SessionSlot sessionSlot;
        private Cyrotor.Mercury.Session.Session session;
        private IPlayerProfileSlotController profileSlotController = null;
        private LobbyScreen lobbyScreen;
        private LobbyScreen_LobbySlotsPanel lobbySlotsPanel;

        /// <summary>
        /// Copy of the slot's avatar summary that the current picture request was made from;
        /// HasAvatarSummaryChanged compares the session's summary against it.
        /// </summary>
        private AvatarSummary shownAvatarSummary;
        private AvatarPictureRequest avatarPictureRequest;
        /// <summary>
        /// True while the current picture request has not yet produced a texture; SpecificUpdate
        /// keeps polling while it is set.
        /// </summary>
        private bool waitingForPictureRequest;
        private IAvatarPictureService avatarPictureService;
        /// <summary>
        /// Whether the kick button was shown at the last refresh; Refresh cancels an open kick
        /// window when this goes from true to false.
        /// </summary>
        private bool isKickableSlot;

        #endregion

        #region Frame-update methods

        #endregion

        #region Protected / Private methods

        /// <summary>
        /// Child controls are loaded before base.Load and the handlers are attached after it; the
        /// avatar texture starts empty until RefreshAvatar sets one.
        /// </summary>
        protected override void Load()
        {
            this.settingsButton.LoadIfNecessary();
            this.previousPersonaButton.LoadIfNecessary();
            this.nextPersonaButton.LoadIfNecessary();
            this.kickButton.LoadIfNecessary();
            this.lockToggle.LoadIfNecessary();
            this.joinButton.LoadIfNecessary();
            this.readyUnreadyToggle.LoadIfNecessary();
            this.avatarImage.LoadIfNecessary();
            
            base.Load();

            this.settingsButton.LeftClick += this.SettingsButton_LeftClick;
            this.previousPersonaButton.LeftClick += this.PreviousPersonaButton_LeftClick;
            this.nextPersonaButton.LeftClick += this.NextPersonaButton_LeftClick;
            this.kickButton.LeftClick += this.KickButton_LeftClick;
            this.lockToggle.Switch += this.LockToggle_Switch;
            this.joinButton.LeftClick += this.JoinButton_LeftClick;
            this.readyUnreadyToggle.Switch += this.ReadyToggle_Switch;

            this.avatarImage.Texture = UITexture.None;
        }

        /// <summary>
        /// Detaches every handler attached in Load, so loading the panel again does not add
        /// duplicate subscriptions.
        /// </summary>
        protected override void Unload()
        {
            this.settingsButton.LeftClick -= this.SettingsButton_LeftClick;
            this.previousPersonaButton.LeftClick -= this.PreviousPersonaButton_LeftClick;
            this.nextPersonaButton.LeftClick -= this.NextPersonaButton_LeftClick;
            this.kickButton.LeftClick -= this.KickButton_LeftClick;
            this.lockToggle.Switch -= this.LockToggle_Switch;
            this.joinButton.LeftClick -= this.JoinButton_LeftClick;
            this.readyUnreadyToggle.Switch -= this.ReadyToggle_Switch;

            base.Unload();
        }

        /// <summary>
        /// An unbound panel hides itself instantly instead of showing widgets that Refresh could
        /// not fill.
        /// </summary>
        protected override void OnBeginShow(bool instant)
        {
            base.OnBeginShow(instant);

            if (this.sessionSlot == null || this.session == null)
            {
                this.Hide(true);
            }
        }

        /// <summary>
        /// The old kickable state is captured first because RefreshPlayerBanner overwrites
        /// isKickableSlot, and the cancel check below needs both values.
        /// </summary>
        protected override void Refresh()
        {
            bool oldKickable = this.isKickableSlot;

            this.RefreshTitle();
            this.RefreshColor();
            this.RefreshSymbol();
            this.RefreshAvatar();
            this.RefreshPersonaBanner();
            this.RefreshPlayerBanner();
            this.RefreshOtherButtons();

            // The death overlay covers the slot exactly when the slot is not alive.
            this.deathOverlay.VisibleSelf = !this.sessionSlot.IsAlive;

            // Cancel the possibly opened kick window if exists
            if (oldKickable && !this.isKickableSlot && this.kickWindowHandle > 0)
            {
                // Cancelling and resetting the handle closes a confirmation for a slot that can no
                // longer be kicked and keeps later refreshes from cancelling it again.
                WindowsUtils.GetWindow<MessageModalWindow>().Cancel(this.kickWindowHandle);
                this.kickWindowHandle = -1;
            }
        } 

        /// <summary>
        /// Polls once per update while a picture is pending; the flag clears as soon as
        /// FetchAvatarTexture reports success.
        /// </summary>
        protected override void SpecificUpdate()
        {
            base.SpecificUpdate();
            if (this.waitingForPictureRequest)
            {
                this.waitingForPictureRequest = !this.FetchAvatarTexture();
            }
        }

        /// <summary>
        /// On success sets the texture and swaps the loading indicator for the avatar; on failure
        /// changes nothing and returns false so polling continues.
        /// </summary>
        private bool FetchAvatarTexture()
        {
            UITexture texture = UITexture.None;
            if (this.avatarPictureService.TryGetLobbySlotAvatarPicture(this.avatarPictureRequest, out texture))
            {
                this.avatarImage.Texture = texture;
                
                this.loadingAvatarShowable.Hide(false);
                this.avatarShowable.Show(false);
                return true;
            }

            return false;
        }

        /// <summary>
        /// The local-player check runs first, so a host looking at their own slot sees the "me"
        /// title rather than the host title; slots that are neither get empty text and tooltip.
        /// </summary>
        private void RefreshTitle()
        {
            if (this.IsSlotOfLocalPlayer)
            {
                this.title.Text = "%NewGameScreenMeTitle";
                this.title.GetTooltip().Message = "%NewGameScreenMeDescription";
            }
            else if (this.IsHost)
            {
                this.title.Text = "%NewGameScreenHostTitle";
                this.title.GetTooltip().Message = "%NewGameScreenHostDescription";
            }
            else
            {
                this.title.Text = string.Empty;
                this.title.GetTooltip().Message = string.Empty;
            }
        }

        /// <summary>
        /// ColorIndex selects an entry of the current palette's MajorEmpiresColors; the ref local
        /// passes that entry to the gradient fill without copying it. Exactly one of the two
        /// backgrounds is visible.
        /// </summary>
        private void RefreshColor()
        {
            ref PaletteColor paletteColor = ref this.session.GetCurrentPalette().MajorEmpiresColors[this.sessionSlot.ColorIndex];
            OutgameUtils.FillGradientFromPalette(this.coloredBackground, ref paletteColor);

            this.localPlayerBackgroundAndBorder.VisibleSelf = this.IsSlotOfLocalPlayer;
            this.otherPlayerBackground.VisibleSelf = !this.localPlayerBackgroundAndBorder.VisibleSelf;
        }

        /// <summary>
        /// Linear search of the lobby screen's symbols by name; the first match sets the texture,
        /// and with no match the image keeps whatever texture it had.
        /// </summary>
        private void RefreshSymbol()
        {
            int index;
            int symbolsCount = this.lobbyScreen.AvailableEmpireSymbols.Count;
            for (index = 0; index < symbolsCount; index++)
            {
                if (this.lobbyScreen.AvailableEmpireSymbols[index].Name == this.sessionSlot.EmpireSymbol)
                {
                    this.symbolImage.Texture = this.lobbyScreen.AvailableEmpireSymbols[index].Texture;
                    return;
                }
            }
        }

        /// <summary>
        /// Returns early when the summary is unchanged, so repeated refreshes do not create new
        /// picture requests.
        /// </summary>
        private void RefreshAvatar()
        {
            if (!this.HasAvatarSummaryChanged)
            {
                return;
            }

            // Copy session AvatarSummary in private field to avoid season recompute AvatarPicture
            this.sessionSlot.AvatarSummary.CopyTo(ref this.shownAvatarSummary);
            // The request is made from the private copy, not from the live session summary.
            this.avatarPictureRequest = avatarPictureService.GetOrCreateLobbySlotAvatarPictureRequest(ref this.shownAvatarSummary);

            UITexture texture = UITexture.None;
            // If the picture is already available it is shown at once; otherwise the loading
            // indicator is shown and SpecificUpdate polls via FetchAvatarTexture.
            bool avatarTextureLoaded = this.avatarPictureService.TryGetLobbySlotAvatarPicture(this.avatarPictureRequest, out texture);
            this.avatarImage.Texture = texture;

            this.waitingForPictureRequest = !avatarTextureLoaded;
            
            this.avatarShowable.UpdateVisibility(avatarTextureLoaded, false);
            this.loadingAvatarShowable.UpdateVisibility(!avatarTextureLoaded, false);
        }

        /// <summary>
        /// The persona banner appears only for living AI slots; human and dead slots return right
        /// after hiding it.
        /// </summary>
        private void RefreshPersonaBanner()
        {
            this.personaBanner.VisibleSelf = !this.sessionSlot.IsHuman && this.sessionSlot.IsAlive;

            if (!this.personaBanner.VisibleSelf)
            {
                return;
            }

            this.personaName.Text = this.sessionSlot.PersonaSummary.PersonaContent.Name;

            // Both arrows share one visibility: shown only when the slot is editable and the lobby
            // is not a multiplayer save.
            this.previousPersonaButton.UITransform.VisibleSelf = this.nextPersonaButton.UITransform.VisibleSelf =
                this.IsEditable && !this.lobbySlotsPanel.IsMultiplayerSave   // Because data in save files is not filled
                ;
        }

        /// <summary>
        /// The player banner appears only for living human slots other than the local player's;
        /// when hidden the slot is marked not kickable so Refresh can close any open kick window.
        /// </summary>
        private void RefreshPlayerBanner()
        {
            this.playerBanner.VisibleSelf = this.sessionSlot.IsHuman && !this.IsSlotOfLocalPlayer && this.sessionSlot.IsAlive;

            if (!this.playerBanner.VisibleSelf)
            {
                this.isKickableSlot = false;
                return;
            }

            this.playerStoreIcon.UITransform.VisibleSelf = this.session.IsMultiplayerGame;
            if (this.playerStoreIcon.UITransform.VisibleSelf)
            {
                // The image key is "DigitalPlatform" followed by the user's platform enum name,
                // looked up at small size; shown only in multiplayer games.
                this.playerStoreIcon.Texture = Utils.DataUtils.GetImage(new StaticString("DigitalPlatform" + this.sessionSlot.AssignedUser.UserCredentials.DigitalPlatform.ToString()), DataUtils.ImageSize.Small);
            }

            this.playerName.Text = this.sessionSlot.UserName;

            // Only a multiplayer host sees a kick button, and its visibility becomes the slot's
            // kickable state.
            this.kickButton.UITransform.VisibleSelf = this.session.IsMultiplayerGame && this.session.IsHosting && !this.IsSlotOfLocalPlayer;
            this.isKickableSlot = this.kickButton.UITransform.VisibleSelf;
        }

        /// <summary>
        /// Recomputes the remaining controls from the slot and session, playing the ready sound on
        /// transitions into the ready state.
        /// </summary>
        private void RefreshOtherButtons()
        {
            this.settingsButton.UITransform.VisibleSelf = this.IsEditable && this.sessionSlot.IsAlive;

            this.lockToggle.State = this.sessionSlot.IsLocked;
            // A locked slot always shows the lock toggle so everyone sees it is locked; otherwise
            // it appears only on living AI slots the host can edit. Only a host can switch it, and
            // only on a living slot.
            this.lockToggle.UITransform.VisibleSelf = (this.IsEditableAI && this.sessionSlot.IsAlive) || this.lockToggle.State;
            this.lockToggle.UITransform.InteractiveSelf = this.session.IsHosting && this.sessionSlot.IsAlive;

            this.lockToggle.GetComponent<SquircleBackgroundWidget>().enabled = this.IsEditableAI;

            // Join is offered in multiplayer on living AI slots that are not locked.
            this.joinButton.UITransform.VisibleSelf = this.session.IsMultiplayerGame && !this.sessionSlot.IsHuman && !this.sessionSlot.IsLocked && this.sessionSlot.IsAlive;

            // The ready toggle appears only on the local player's own slot in multiplayer.
            this.readyUnreadyToggle.UITransform.VisibleSelf = this.session.IsMultiplayerGame && this.IsSlotOfLocalPlayer;
            if (this.readyUnreadyToggle.UITransform.VisibleSelf)
            {
                UIToggle uiToggleReady = this.readyUnreadyToggle;
                // The previous toggle state is read before it is overwritten, so the sound plays
                // only on a not-ready to ready change, not on every refresh.
                bool oldToggleReady = uiToggleReady.State;

                uiToggleReady.State = this.sessionSlot.IsReady;

                /// If I changed to ready, play a sound.
                if (!oldToggleReady && this.SessionSlot.IsReady)
                {
                    UIServiceAccessManager.AudioService.Post2DEvent(this.readyAudioHandle.Value);
                }

                // The host and other players get different tooltip keys, each switching on whether
                // the slot is already ready.
                if (this.IsHost)
                {
                    uiToggleReady.GetTooltip().Message = this.sessionSlot.IsReady ? "%NewGameScreenUnreadyAsHostButtonDescription" : "%NewGameScreenReadyAsHostButtonDescription";
                }
                else
                {
                    uiToggleReady.GetTooltip().Message = this.sessionSlot.IsReady ? "%NewGameScreenUnreadyButtonDescription" : "%NewGameScreenReadyButtonDescription";
                }
            }

            // Same transition check for remote human slots: the sound plays only when the ready
            // banner goes from hidden to shown.
            bool oldReadyBanner = this.readyBanner.VisibleSelf;

            this.readyBanner.VisibleSelf = this.session.IsMultiplayerGame && this.sessionSlot.IsHuman && !this.IsSlotOfLocalPlayer && this.sessionSlot.IsReady;

            /// If the remote player changed to ready, play a sound.
            if (!oldReadyBanner && this.readyBanner.VisibleSelf)
            {
                UIServiceAccessManager.AudioService.Post2DEvent(this.readyAudioHandle.Value);
            }
        }

        /// <summary>
        /// Any open settings panel is hidden first, then reopened for this slot.
        /// </summary>
        private void SettingsButton_LeftClick(IUIButton button)
        {
            this.lobbySlotsPanel.HideSettingsPanel();
            this.lobbySlotsPanel.ShowSettingsPanel(this);
        }

        /// <summary>
        /// Steps back through AllowedPersonae with wrap-around: with 5 personae, current index 2
        /// gives 1 and current index 0 gives 4. The choice is sent as a chat request with the slot
        /// index, so the slot only changes when the session applies it.
        /// </summary>
        private void PreviousPersonaButton_LeftClick(IUIButton button)
        {
            int currentIndex = this.lobbyScreen.GetIndexOfAvailablePersona(this.sessionSlot.PersonaSummary.Key.Domain, this.sessionSlot.PersonaSummary.Key.UniqueIdentifier, true);
            int index = currentIndex > 0 ? currentIndex - 1 : this.lobbyScreen.AllowedPersonae.Length - 1;
            AvailablePersona persona = this.lobbyScreen.AllowedPersonae.Data[index];

            string request = ChatEncoding.QueryPersona.Encode(this.sessionSlot.Index, ref persona.PersonaSummary);
            this.session.SendChatMessage(request);
        }

        /// <summary>
        /// Steps forward with wrap-around: with 5 personae, current index 2 gives 3 and current
        /// index 4 gives 0; sent as a chat request like the previous-persona handler.
        /// </summary>
        private void NextPersonaButton_LeftClick(IUIButton button)
        {
            int currentIndex = this.lobbyScreen.GetIndexOfAvailablePersona(this.sessionSlot.PersonaSummary.Key.Domain, this.sessionSlot.PersonaSummary.Key.UniqueIdentifier, true);
            int index = currentIndex < this.lobbyScreen.AllowedPersonae.Length - 1 ? currentIndex + 1 : 0;
            AvailablePersona persona = this.lobbyScreen.AllowedPersonae.Data[index];

            string request = ChatEncoding.QueryPersona.Encode(this.sessionSlot.Index, ref persona.PersonaSummary);
            this.session.SendChatMessage(request);
        }

        /// <summary>
        /// Session and user are copied into locals so the Yes callback kicks the user shown when
        /// the dialog opened, even if the panel is later rebound or unbound. The returned handle
        /// lets Refresh cancel the dialog.
        /// </summary>
        private void KickButton_LeftClick(IUIButton button)
        {
            var kickSession = this.session;
            var kickUser = this.sessionSlot.AssignedUser;
            this.kickWindowHandle = MessageModalWindow.ShowMessage(
                new MessageModalWindow.Message()
                {
                    Title = "%NewGameScreenKickMessageBoxConfirmationTitle",
                    Description = Utils.TextUtils.Localize("%NewGameScreenKickMessageBoxConfirmationDescription", this.SessionSlot.UserName, false),
                    Buttons = new MessageBoxButton.Data[]
                        {
                            new MessageBoxButton.Data(MessageBox.Choice.No, null, true),
                            new MessageBoxButton.Data(MessageBox.Choice.Yes, () => { kickSession.Kick(kickUser, NetworkConnectionError.ConnectionRejected); return true; }, false)
                        }
                });
        }

        /// <summary>
        /// Sends the new lock state for this slot index as a chat request rather than setting
        /// IsLocked directly.
        /// </summary>
        private void LockToggle_Switch(IUIToggle toggle, bool state)
        {
            string request = ChatEncoding.QueryLock.Encode(this.sessionSlot.Index, state);
            this.session.SendChatMessage(request);
        }

        /// <summary>
        /// Asks, by chat request, to be assigned to this slot index; the assignment happens only
        /// when the session processes it.
        /// </summary>
        private void JoinButton_LeftClick(IUIButton button)
        {
            string request = ChatEncoding.QueryAssign.Encode(this.sessionSlot.Index);
            this.session.SendChatMessage(request);
        }

        /// <summary>
        /// Readiness is set through the lobby screen; RefreshOtherButtons later mirrors the slot's
        /// IsReady into the toggle.
        /// </summary>
        private void ReadyToggle_Switch(IUIToggle toggle, bool state)
        {
            this.lobbyScreen.SetLocalPlayerReady(state);
        }

        #endregion
    }
}

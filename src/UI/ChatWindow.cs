/*
 * Runs the multiplayer chat panel for both the lobby and an in-game session. Incoming session chat
 * messages are filtered (only when the window is shown), turned into whisper text where they match
 * the whisper wire format, passed through the session's parser and then drawn as pooled chat
 * lines. Consecutive messages from one author are merged into a single line, and line objects are
 * recycled once the cap is reached. Outgoing text is trimmed, has @names swapped for network
 * identifiers, and is tried as a command before being posted as chat. Layout, expand state and a
 * last-message popup depend on whether the runtime is in game, which is re-evaluated on each show.
 */
namespace Cyrotor.Mercury.UI
{
    using Cyrotor.Framework;
    using Cyrotor.Framework.Input;
    using Cyrotor.Framework.Networking;
    using Cyrotor.Framework.Runtime;
    using Cyrotor.Framework.Session;
    using Cyrotor.Framework.Session.Chat;
    using Cyrotor.Mercury.Runtime;
    using Cyrotor.Mercury.Session;
    using Cyrotor.Mercury.UI;
    using Cyrotor.Mercury.UI.Helpers;
    using Cyrotor.UI;
    using Cyrotor.UI.Interactables;
    using Cyrotor.UI.Windows;
    using Cyrotor.Wwise.Audio;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Lines are kept as a ring once full, so visible history is capped and older lines are reused
    /// rather than destroyed.
    /// </summary>
    public class ChatWindow : UIWindow
    {
        private const float OutGameWidth = 1080;
        private const float InGameWidth = 600;

        private const float OutGameBottom = 40;
        private const float InGameBottom = 20;

        private const float OutGameCornerRadius = 0;
        private const float InGameCornerRadius = 8;

        /// <summary>
        /// Applied per button below three on the control banner, e.g. one visible button gives -100
        /// * (3 - 1) = -200.
        /// </summary>
        private const float HorizontalOffsetPerInvisibleButton = -100;

        /// <summary>
        /// Upper bound on chatLines.Count; once reached, RetrieveNewChatLine recycles the oldest
        /// line instead of taking one from the pool.
        /// </summary>
        private const int MaxTotalLines = 30;
        /// <summary>
        /// A line stops accepting appended messages after this many, even if the author and length
        /// checks still pass.
        /// </summary>
        private const int MaxMessagesPerLine = 8;

        /// <summary>
        /// Case-insensitive prefix of the received whisper format
        /// "/w/&lt;identifier&gt;/&lt;text&gt;" parsed by TryParseWhisperArgs.
        /// </summary>
        private const string WhisperReceivedStart = "/w/";

        [SerializeField]
        private UITransform contentTransform = null;

        [SerializeField]
        private UIShowable chatShowable = null;
        [SerializeField]
        private UIScrollView chatLinesScrollView = null;
        [SerializeField]
        private UITransform chatLinesTable = null;
        [SerializeField]
        private ChatLine chatLineSample = null;
        [SerializeField]
        private UIButton chatCloseButton = null;
        [SerializeField]
        private UITextField chatTextField = null;
        [SerializeField]
        private RoundToggle participantsToggle = null;
        [SerializeField]
        private ChatParticipantsShowable chatParticipantsShowable = null;
        [SerializeField]
        private RoundToggle expandToggle = null;

        [SerializeField]
        private UIShowable lastMessageShowable = null;
        [SerializeField]
        private ChatLine lastMessageChatLine = null;
        [SerializeField]
        private UIButton lastMessageButton = null;
        [SerializeField]
        private UIButton lastMessageCloseButton = null;

        [SerializeField]
        private BlurBackgroundWidget background = null;

        [SerializeField]
        private AudioEventHandleReference chatMessageAudioHandle = null;

        [SerializeField]
        private Color spectatorColor = Color.grey;

        private ISessionService sessionService = null;
        private ICommandService commandService = null;
        private IActionMappingService actionMappingService = null;

        private Cyrotor.Mercury.Session.Session session = null;
        private ActionSubscriptionID startChattingActionId;
        private LobbyScreen lobbyScreen = null;
        private ControlBanner controlBanner = null;

        private bool isInGame = false;

        /// <summary>
        /// Indexed as a ring by oldestLineIndex and newestLineIndex; list order stays fixed while
        /// sibling order in the table is changed on reuse.
        /// </summary>
        private List<ChatLine> chatLines = new List<ChatLine>();
        private Pool<ChatLine> chatLinesPool = default;
        private int oldestLineIndex = 0;
        /// <summary>
        /// -1 means no line exists yet, which OnChatMessageReceived uses to skip the merge check.
        /// </summary>
        private int newestLineIndex = -1;

        /// <summary>
        /// Escape-style input is consumed in two stages: first it only drops text focus, and a
        /// second press collapses the expanded in-game chat; anything else falls through to the
        /// base window.
        /// </summary>
        public override bool CatchInputEvent(ref InputEvent inputEvent)
        {
            if(inputEvent.IsExitEvent())
            {
                if(chatTextField.Focused)
                {
                    chatTextField.Focus(false);
                    return true;
                }

                if (isInGame && expandToggle.State)
                {
                    expandToggle.State = false;
                    UpdateChatVisibility();
                    return true;
                }
            }
            return base.CatchInputEvent(ref inputEvent);
        }

        public bool IsLocalPlayer(Member member)
        {
            // Compared by reference against the session's local member, so it requires a non-null
            // session.
            return member == this.session.LocalMember;
        }

        /// <summary>
        /// The zero identifier maps to the local application user name without touching the
        /// session; an unknown identifier logs an error and yields the literal "&lt;unset&gt;" so
        /// callers always get a non-null string.
        /// </summary>
        public string GetUserName(NetworkIdentifier networkIdentifier)
        {
            if(networkIdentifier == NetworkIdentifier.Zero)
            {
                return Cyrotor.Framework.Application.UserName;
            }

            if(!this.session.TryGetMemberData(networkIdentifier, out MemberData memberData))
            {
                Diagnostics.LogError($"Could not find any MemberData for NetworkIdentifier {networkIdentifier}");
                return @$"<unset>";
            }

            return memberData.UserName;
        }

        /// <summary>
        /// Players in a slot get the tertiary color of their slot's empire entry in the current
        /// palette; anyone without a slot, such as a spectator, gets spectatorColor.
        /// </summary>
        public Color GetUserColor(NetworkIdentifier networkIdentifier)
        {
            if (this.session.Slots.TryGetSlot(networkIdentifier, out SessionSlot sessionSlot))
            {
                return this.session.GetCurrentPalette().MajorEmpiresColors[sessionSlot.ColorIndex].TertiaryColor;
            }

            return this.spectatorColor;
        }

        /// <summary>
        /// Prefills the field with e.g. "/whisper Alice " and puts the caret at the end so the user
        /// only types the message; the text is handled like any other on validation.
        /// </summary>
        public void StartWhisper(Member member)
        {
            string memberName = GetUserName(member.NetworkIdentifier);
            this.chatTextField.ReplaceText(whisperPrefix + " " + memberName + " ");
            this.chatTextField.Focus(true);
            this.chatTextField.MoveCaretToTextEnd(false);
        }

        /// <summary>
        /// Child controls are loaded before base.Load and before their events are hooked, so the
        /// handlers attach to loaded controls; Unload removes the same eight handlers.
        /// </summary>
        protected override void Load()
        {
            this.chatTextField.LoadIfNecessary();
            this.participantsToggle.LoadIfNecessary();
            this.expandToggle.LoadIfNecessary();
            this.chatCloseButton.LoadIfNecessary();
            this.lastMessageButton.LoadIfNecessary();
            this.lastMessageCloseButton.LoadIfNecessary();

            base.Load();

            this.chatTextField.FocusGain += this.ChatTextField_FocusGain;
            this.chatTextField.TextValidation += this.ChatTextField_TextValidation;
            this.chatTextField.KeyDown += this.ChatTextField_KeyDown;
            this.participantsToggle.Switch += this.ParticipantsToggle_Switch;
            this.expandToggle.Switch += this.ExpandToggle_Switch;
            this.chatCloseButton.LeftClick += this.ChatCloseButton_LeftClick;
            this.lastMessageButton.LeftClick += this.LastMessageButton_LeftClick;
            this.lastMessageCloseButton.LeftClick += this.LastMessageCloseButton_LeftClick;
        }

        protected override void Unload()
        {
            this.chatTextField.FocusGain -= this.ChatTextField_FocusGain;
            this.chatTextField.TextValidation -= this.ChatTextField_TextValidation;
            this.chatTextField.KeyDown -= this.ChatTextField_KeyDown;
            this.participantsToggle.Switch -= this.ParticipantsToggle_Switch;
            this.expandToggle.Switch -= this.ExpandToggle_Switch;
            this.chatCloseButton.LeftClick -= this.ChatCloseButton_LeftClick;
            this.lastMessageButton.LeftClick -= this.LastMessageButton_LeftClick;
            this.lastMessageCloseButton.LeftClick -= this.LastMessageCloseButton_LeftClick;

            base.Unload();
        }

        /// <summary>
        /// Waits for the session and action-mapping services before the pool and popups are set up;
        /// OnBeginShow later relies on actionMappingService being bound.
        /// </summary>
        protected override IEnumerator PostLoad()
        {
            yield return base.PostLoad();

            yield return Services.DoWaitForBindService<ISessionService>(delegate (ISessionService service)
            {
                // Going through SetSessionService hooks SessionChange, so a session created later
                // is picked up.
                SetSessionService(service);
            });

            yield return Services.DoWaitForBindService<IActionMappingService>(delegate (IActionMappingService service)
            {
                this.actionMappingService = service;
            });

            this.chatLinesPool.Load(this.chatLinesTable, this.chatLineSample);
            // The sample is only a template for the pool and must not appear as a line itself.
            this.chatLineSample.UITransform.VisibleSelf = false;

            this.lastMessageShowable.Hide(true);

            this.chatParticipantsShowable.PostLoad(this);
            this.chatParticipantsShowable.Hide(true);

            this.chatTextField.ReplaceText(string.Empty);
        }

        /// <summary>
        /// Participants and pool are torn down before the base, and the service references are
        /// cleared.
        /// </summary>
        protected override void PreUnload()
        {
            this.chatParticipantsShowable.PreUnload();
            this.chatLinesPool.Unload();

            this.sessionService = null;
            this.actionMappingService = null;

            base.PreUnload();
        }

        /// <summary>
        /// In-game mode is recomputed here from the runtime state machine on every show, and all
        /// layout choices below follow from it.
        /// </summary>
        protected override void OnBeginShow(bool instant)
        {
            base.OnBeginShow(instant);

            IRuntimeService runtimeService = Services.GetService<IRuntimeService>();
            this.isInGame = runtimeService.Runtime.FiniteStateMachine.CurrentState is RuntimeState_InGame;

            if(!this.isInGame)
            {
                this.lobbyScreen = WindowsUtils.GetWindow<LobbyScreen>();
                // In the lobby, chat visibility follows the lobby's center panel; in game,
                // horizontal position follows the control banner's visible button count.
                this.lobbyScreen.CenterPanelSwitch += this.UpdateChatVisibility;
            }
            else
            {
                this.controlBanner = WindowsUtils.GetWindow<ControlBanner>();
                this.controlBanner.VisibleButtonsCountChanged += RefreshHorizontalPosition;
            }

            this.chatShowable.UITransform.BottomAnchor = this.chatShowable.UITransform.BottomAnchor.SetMargin(isInGame ? InGameBottom : OutGameBottom);

            this.background.BottomLeftCornerRadius = background.BottomRightCornerRadius = background.TopLeftCornerRadius = background.TopRightCornerRadius = isInGame ? InGameCornerRadius : OutGameCornerRadius;

            this.expandToggle.UITransform.VisibleSelf = isInGame;
            this.chatCloseButton.UITransform.VisibleSelf = isInGame;

            // The context must be active before StartChatting is subscribed; the subscription ID
            // is kept so OnBeginHide can remove it.
            this.actionMappingService.Activate("Presentation.UI", 200, 20);

            this.startChattingActionId = this.actionMappingService.Subscribe(StartChatting, Cyrotor.Mercury.Data.InputAction.StartChatting.ToActionName(), ActionState.End);

            // Position and visibility are refreshed after all state above is set, since both read
            // isInGame and the window references just assigned.
            RefreshHorizontalPosition();
            UpdateChatVisibility();

            this.chatTextField.Focus(true);
        }

        /// <summary>
        /// Focus is dropped before the base hide, and every subscription made in OnBeginShow is
        /// undone so a later show starts clean.
        /// </summary>
        protected override void OnBeginHide(bool instant)
        {
            if(this.chatTextField.Focused)
            {
                this.chatTextField.Focus(false);
            }

            base.OnBeginHide(instant);

            this.isInGame = false;
            this.startChattingActionId.Unsubscribe();
            if(this.lobbyScreen != null)
            {
                this.lobbyScreen.CenterPanelSwitch -= this.UpdateChatVisibility;
                this.lobbyScreen = null;
            }

            if (this.controlBanner != null)
            {
                this.controlBanner.VisibleButtonsCountChanged -= this.RefreshHorizontalPosition;
                this.controlBanner = null;
            }
        }

        /// <summary>
        /// Resetting toggles and hiding instantly at the end of the hide means the next show starts
        /// collapsed, with no popup and no participant list.
        /// </summary>
        protected override void OnEndHide(bool instant)
        {
            base.OnEndHide(instant);

            this.expandToggle.State = false;

            this.chatShowable.Hide(true);
            this.lastMessageShowable.Hide(true);

            this.participantsToggle.State = false;
            this.chatParticipantsShowable.Hide(true);
        }

        /// <summary>
        /// Unhooks the previous service before replacing it, so rebinding never leaves two
        /// SessionChange handlers; the command service is fetched only when a service is set.
        /// </summary>
        private void SetSessionService(ISessionService sessionService)
        {
            if (this.sessionService != null)
            {
                this.sessionService.SessionChange -= this.SessionService_SessionChange;
            }

            this.sessionService = sessionService;

            if (this.sessionService != null)
            {
                this.sessionService.SessionChange += this.SessionService_SessionChange;
                this.commandService = Services.GetService<ICommandService>();
            }
        }

        /// <summary>
        /// Detaches from the old session's events before attaching to the new one; passing null
        /// simply detaches.
        /// </summary>
        private void SetSession(Cyrotor.Mercury.Session.Session session)
        {
            if (this.session != null)
            {
                this.session.SessionChange -= this.Session_SessionChange;
                this.session.Chat.ChatMessageReceived -= this.SessionChat_ChatMessageReceived;
                // Lines are only cleared when loaded, because the pool and lines are created in
                // PostLoad and released in PreUnload.
                if (this.LoadingState == LoadingState.Loaded)
                {
                    ClearChatLines();
                }
            }

            this.session = session;

            if (this.session != null)
            {
                this.session.SessionChange += this.Session_SessionChange;
                this.session.Chat.ChatMessageReceived += this.SessionChat_ChatMessageReceived;
            }

            this.chatParticipantsShowable.SetSession(this.session);
            // Marks the windows service dirty after the session swap so the UI is refreshed.
            WindowsUtils.WindowsService.Dirtyfy();
        }

        /// <summary>
        /// Chat is hidden entirely without a multiplayer session; otherwise in game it follows the
        /// expand toggle and in the lobby it shows only while the lobby screen is shown with its
        /// slots.
        /// </summary>
        private void UpdateChatVisibility()
        {
            if (this.session == null || !this.session.IsMultiplayerGame)
            {
                this.chatShowable.Hide(true);
                this.lastMessageShowable.Hide(true);
                return;
            }

            if (this.isInGame)
            {
                this.chatShowable.UpdateVisibility(this.expandToggle.State);
            }
            else
            {
                this.chatShowable.UpdateVisibility(this.lobbyScreen.Shown && this.lobbyScreen.IsShowingLobbySlots);
            }

            // Scrolls back vertically each time visibility is re-evaluated.
            this.chatLinesScrollView.ResetVertically(true);

            // The popup and the full chat are mutually exclusive: opening the chat hides the
            // popup.
            if (this.chatShowable.Shown && this.lastMessageShowable.Shown)
            {
                this.lastMessageShowable.Hide(true);
            }
        }

        /// <summary>
        /// Only in game and only while the full chat is collapsed does a message go to the
        /// single-line popup, rebound each time so it always shows the latest text.
        /// </summary>
        private void ShowLastMessageIfNecessary(string author, NetworkIdentifier senderIdentifier, string message, Color color)
        {
            if(!this.isInGame)
            {
                return;
            }

            if(!this.chatShowable.Shown)
            {
                this.lastMessageChatLine.Unbind();
                this.lastMessageChatLine.Bind(author, senderIdentifier, message, color);
                this.lastMessageShowable.Show(false);
            }
        }

        /// <summary>
        /// A sound is posted for every displayed message. Announcements get an empty author, so
        /// consecutive announcements can merge with each other but never with a player's line.
        /// </summary>
        private void OnChatMessageReceived(NetworkIdentifier sender, ChatMessageFlags flags, string text)
        {
            UIServiceAccessManager.AudioService.Post2DEvent(this.chatMessageAudioHandle.Value);

            string author = flags.HasFlag(ChatMessageFlags.Announcement) ? string.Empty : GetUserName(sender);
            Color color = GetUserColor(sender);

            if(this.newestLineIndex >= 0)
            {
                ChatLine newestLine = this.chatLines[this.newestLineIndex];
                // Merging needs the same author, fewer than MaxMessagesPerLine messages on the
                // line, and a combined length below the text field's maximum; e.g. a line of 8
                // messages always starts a new line.
                if (newestLine.Author == author
                    && newestLine.MessagesCount < MaxMessagesPerLine
                    && newestLine.CharactersLength + text.Length < this.chatTextField.MaximumChars)
                {
                    float lineHeight = newestLine.UITransform.Height;
                    newestLine.Append(text);
                    // Subtracting only the growth, on top of the height already subtracted for
                    // this line, keeps the table offset in step with the line's new height.
                    this.chatLinesTable.Y -= newestLine.UITransform.Height - lineHeight;

                    ShowLastMessageIfNecessary(author, sender, text, color);
                    return;
                }
            }

            ChatLine chatLine = RetrieveNewChatLine();
            chatLine.Bind(author, sender, text, color);
            chatLine.UITransform.VisibleSelf = true;

            // The table is offset by each new line's height; when a line was recycled,
            // RetrieveNewChatLine has already added back the height of the line it reused.
            this.chatLinesTable.Y -= chatLine.UITransform.Height;

            ShowLastMessageIfNecessary(author, sender, text, color);
        }

        /// <summary>
        /// Below MaxTotalLines a new line comes from the pool and is appended. At the cap the
        /// oldest line is unbound, moved to the end of the table and becomes newest; e.g. with 30
        /// lines and oldestLineIndex 0, index 0 becomes newest and oldest advances to 1.
        /// </summary>
        private ChatLine RetrieveNewChatLine()
        {
            ChatLine result;
            if (this.chatLines.Count >= MaxTotalLines)
            {
                ChatLine oldestLine = this.chatLines[this.oldestLineIndex];
                // Undoes the offset this line added when it was first shown, since its old content
                // is removed.
                this.chatLinesTable.Y += oldestLine.UITransform.Height;

                oldestLine.Unbind();
                oldestLine.transform.SetAsLastSibling();

                this.newestLineIndex = this.oldestLineIndex;
                this.oldestLineIndex = (this.oldestLineIndex + 1) % this.chatLines.Count;
                return oldestLine;
            }

            result = this.chatLinesPool.GetOrCreateItem(false);
            result.transform.SetAsLastSibling();
            this.chatLines.Add(result);
            this.newestLineIndex++;

            return result;
        }

        /// <summary>
        /// Lines are hidden and unbound before release so pooled items carry no old content, and
        /// the indices are reset to the empty state used by OnChatMessageReceived.
        /// </summary>
        private void ClearChatLines()
        {
            for (int c = this.chatLines.Count, i = 0; i < c; i++)
            {
                ChatLine chatLine = this.chatLines[i];
                chatLine.UITransform.VisibleSelf = false;
                chatLine.Unbind();
                this.chatLinesPool.ReleaseItem(chatLine);
            }
            this.chatLines.Clear();
            this.oldestLineIndex = 0;
            this.newestLineIndex = -1;
        }

        /// <summary>
        /// Looks back from the end of the text for an '@' in the last word; whitespace first means
        /// there is nothing to complete.
        /// </summary>
        private void TryAutoCompleteUserName()
        {
            string fullText = this.chatTextField.Text;

            for (int i = fullText.Length - 1; i >= 0; i--)
            {
                if(char.IsWhiteSpace(fullText[i]))
                {
                    return;
                }

                if(fullText[i] == '@')
                {
                    i++;
                    // The fragment after '@' is lowercased, e.g. "hey @al" gives "al".
                    string name = fullText.Substring(i).ToLower();
                    // The first non-local member whose name starts with the fragment wins, and the
                    // whole text is rebuilt as the part up to '@' plus the full name and a space,
                    // e.g. "hey @Alice ".
                    foreach(Member otherMember in this.session.Members)
                    {
                        if(!IsLocalPlayer(otherMember))
                        {
                            string otherName = GetUserName(otherMember.NetworkIdentifier);
                            if(name != otherName && otherName.ToLower().StartsWith(name))
                            {
                                this.chatTextField.ReplaceText(fullText.Substring(0, i) + otherName + " ");
                                return;
                            }
                        }
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Succeeds only for well-formed whisper messages; result can still be null when
        /// LocalizeWhisper finds the local player is neither sender nor receiver.
        /// </summary>
        private bool TryParseWhisper(string message, NetworkIdentifier sender, out string result)
        {
            result = null;
            NetworkIdentifier receiver = NetworkIdentifier.Zero;
            string whisper = null;
            if (!TryParseWhisperArgs(message, out receiver, out whisper))
            {
                return false;
            }
            result = LocalizeWhisper(sender, receiver, whisper);
            return true;
        }

        /// <summary>
        /// Parses "/w/&lt;identifier&gt;/&lt;text&gt;": it fails with no second '/', an identifier
        /// that does not parse, or empty text after it.
        /// </summary>
        private bool TryParseWhisperArgs(string message, out NetworkIdentifier receiver, out string whisper)
        {
            receiver = NetworkIdentifier.Zero;
            whisper = null;

            if(!message.StartsWith(WhisperReceivedStart, StringComparison.InvariantCultureIgnoreCase))
            {
                return false;
            }

            string next = message.Substring(WhisperReceivedStart.Length);
            int index = next.IndexOf('/');
            if(index < 0)
            {
                return false;
            }

            if(!NetworkIdentifier.TryParse(next.Substring(0, index), ref receiver))
            {
                return false;
            }

            int start = index + 1;
            int length = next.Length - start;
            if(length == 0)
            {
                return false;
            }

            whisper = next.Substring(start, length);
            return true;
        }

        /// <summary>
        /// The sender sees "(whispered to name)" and the receiver sees "(whispered)"; any other
        /// member gets null, which the receive handler treats as a message to drop.
        /// </summary>
        private string LocalizeWhisper(NetworkIdentifier sender, NetworkIdentifier receiver, string whisper)
        {
            if (sender == this.session.LocalMember.NetworkIdentifier)
            {
                string localizedName = GetUserName(receiver);
                return "%ChatWindowWhisperedToMessageFormat".StartLocalize(2).AddParam(whisper).AddParam(localizedName).Translate($"<i>(whispered to {localizedName}) {whisper}</i>");
            }
            else if (receiver == this.session.LocalMember.NetworkIdentifier)
            {
                return "%ChatWindowWhisperedMessageFormat".StartLocalize(1).AddParam(whisper).Translate($"<i>(whispered) {whisper}</i>");
            }

            return null;
        }

        /// <summary>
        /// Bound to the StartChatting action at ActionState.End; in game it also expands the
        /// collapsed chat before focusing the field.
        /// </summary>
        private void StartChatting(ActionDefinition actionDefinition, ActionState actionState)
        {
            if (this.isInGame)
            {
                this.expandToggle.State = true;
            }
            UpdateChatVisibility();
            this.chatTextField.Focus(true);
        }

        private void ReplaceAtUsername(ref string message)
        {
            for (int i = 0; i < message.Length; i++)
            {
                int at = message.IndexOf('@', i);
                if (at < 0)
                {
                    return;
                }

                foreach (Member member in this.session.Members)
                {
                    string username = GetUserName(member.NetworkIdentifier);
                    // Checks the message is long enough before taking the substring, so a name
                    // longer than the rest of the text is skipped instead of throwing.
                    if (message.Length >= at + 1 + username.Length
                        && message.Substring(at + 1, username.Length).ToLower() == username.ToLower())
                    {
                        string memberNetworkIdentifier = member.NetworkIdentifier.ToString();
                        message = message.Substring(0, at + 1) + memberNetworkIdentifier + message.Substring(at + 1 + username.Length);
                        i = at + 1 + memberNetworkIdentifier.Length;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// In game the panel shifts by a fixed amount per control-banner button below three; in the
        /// lobby it stays centered with no offset.
        /// </summary>
        private void RefreshHorizontalPosition()
        {
            if(this.isInGame)
            {
                // The null-coalescing applies to the whole product, so a missing banner yields an
                // offset of 0.
                float offset = HorizontalOffsetPerInvisibleButton * (3 - this.controlBanner?.VisibleButtonsCount) ?? 0;
                this.contentTransform.PivotXAnchor = this.contentTransform.PivotXAnchor.SetOffset(offset);
            }
            else
            {
                this.contentTransform.PivotXAnchor = this.contentTransform.PivotXAnchor.SetOffset(0);
            }
        }

        #region Events
        /// <summary>
        /// The window follows the service's session: a created session is attached and a stopping
        /// one is detached.
        /// </summary>
        private void SessionService_SessionChange(object sender, SessionChangeEventArgs e)
        {
            if(e.SessionChangeAction == SessionChangeAction.Created)
            {
                SetSession(this.sessionService.Session as Cyrotor.Mercury.Session.Session);
            }
            else if (e.SessionChangeAction == SessionChangeAction.Stopping)
            {
                SetSession(null);
            }
        }

        /// <summary>
        /// History is cleared when the session reports Loaded or Postloaded.
        /// </summary>
        private void Session_SessionChange(object sender = null, SessionChangeEventArgs e = default(SessionChangeEventArgs))
        {
            if(e.SessionChangeAction == SessionChangeAction.Loaded || e.SessionChangeAction == SessionChangeAction.Postloaded)
            {
                ClearChatLines();
            }
        }

        /// <summary>
        /// Messages arriving while the window is hidden are dropped, not queued. Whisper text
        /// replaces the raw message, and a null whisper result means the local player is not
        /// involved, so nothing is shown.
        /// </summary>
        private void SessionChat_ChatMessageReceived(NetworkIdentifier sender, ChatMessageFlags flags, string message)
        {
            if(!base.Shown)
            {
                return;
            }

            string rawMessage = message;

            if(TryParseWhisper(message, sender, out string whisper))
            {
                rawMessage = whisper;
            }

            if(rawMessage != null)
            {
                // The session's parser produces the final display text.
                this.session.ParseMessage(sender, flags, rawMessage, out rawMessage);
                OnChatMessageReceived(sender, flags, rawMessage);
            }
        }

        /// <summary>
        /// Gaining text focus closes the participants list and resets its toggle.
        /// </summary>
        private void ChatTextField_FocusGain(IUIControl chatTextField)
        {
            this.participantsToggle.State = false;
            this.chatParticipantsShowable.UpdateVisibility(false);
        }

        /// <summary>
        /// The field is cleared right away and again at the end, so it is empty whether the input
        /// is blank, a command or a chat message.
        /// </summary>
        private void ChatTextField_TextValidation(IUITextField chatTextField, string text)
        {
            string formattedText = text.TrimEnd(Array.Empty<char>());

            this.chatTextField.ReplaceText(string.Empty);

            if (string.IsNullOrEmpty(formattedText))
            {
                return;
            }

            ReplaceAtUsername(ref formattedText);
            // Text the command service executes is never posted as chat; only a result with a
            // return value is echoed as a game announcement.
            if (this.commandService.Execute(formattedText, out var result))
            {
                if(result.ReturnType != CommandManager.ReturnType.None)
                {
                    this.sessionService.Session.Chat.PostMessage(result.ToString(), ChatMessageFlags.Announcement | ChatMessageFlags.FromGame);
                }
            }
            else
            {
                // Non-command text is formatted by the session before being posted with no flags.
                this.session.FormatMessage(formattedText, out string announcement);
                this.sessionService.Session.Chat.PostMessage(announcement, ChatMessageFlags.None);
            }

            this.chatTextField.ReplaceText(string.Empty);
        }

        /// <summary>
        /// Tab triggers username completion on the current text.
        /// </summary>
        private void ChatTextField_KeyDown(IUIControl chatTextField, KeyCode keyCode)
        {
            if(keyCode == KeyCode.Tab)
            {
                TryAutoCompleteUserName();
            }
        }

        private void ParticipantsToggle_Switch(IUIToggle participantsToggle, bool state)
        {
            this.chatParticipantsShowable.UpdateVisibility(state);
        }

        private void ExpandToggle_Switch(IUIToggle expandToggle, bool state)
        {
            UpdateChatVisibility();
        }

        private void ChatCloseButton_LeftClick(IUIButton chatCloseButton)
        {
            this.expandToggle.State = false;
            UpdateChatVisibility();
        }

        /// <summary>
        /// Clicking the popup opens the full chat in place of it.
        /// </summary>
        private void LastMessageButton_LeftClick(IUIButton button)
        {
            this.lastMessageShowable.Hide(true);
            this.expandToggle.State = true;
            UpdateChatVisibility();
        }

        private void LastMessageCloseButton_LeftClick(IUIButton lastMessageCloseButton)
        {
            this.lastMessageShowable.Hide(true);
        }
        #endregion

        /// <summary>
        /// Used only to build the text prefilled by StartWhisper.
        /// </summary>
        private static string whisperPrefix = "/whisper";
    }
}

/*
 * Shows a browsable list of matchmaking lobbies and lets the player join one, either by picking it
 * from the list or by typing or pasting a lobby identifier. Lobby list requests go through the
 * matchmaking service, and each answer is filtered by lobby type, friendship, game status and
 * platform. The filtered lobbies are then merged into pooled list items, reusing existing items by
 * network identifier, and re-sorted. A join first asks for a fresh lobby list to confirm the lobby
 * still exists, then posts a staging state change to the runtime state machine. Error panel,
 * request and join flags are shared state that gate which requests and buttons are active at any
 * moment.
 */
using Cyrotor.Mercury.UI.Helpers;
namespace Cyrotor.Mercury.UI {
	using static Cyrotor.Mercury.UI.Utils;
    using System.Collections;
    using System.Collections.Generic;
    using Cyrotor;
    using Cyrotor.Framework;
    using Cyrotor.Framework.DigitalDistribution;
    using Cyrotor.Framework.Runtime;
    using Cyrotor.Framework.Matchmaking;
    using Cyrotor.Framework.Networking;
    using Cyrotor.Mercury.Runtime;
    using Cyrotor.UI.Interactables;
    using Cyrotor.UI.Windows;
    using Cyrotor.UI.Renderers;
    using Cyrotor.UI;
    using UnityEngine;
    using Cyrotor.Mercury.Session;
    using System;
    using Cyrotor.Framework.Session;

    /// <summary>
    /// Window that also acts as the client of every pooled LobbyInfoItem, which forwards its expand
    /// and join requests here.
    /// </summary>
    public class JoinGameScreen : UIWindow, LobbyInfoItem.IClient
    {
        /// <summary>
        /// The numeric value of each rule is used as an index into both sortTogglesPerRule and
        /// ComparePerSortingRule, and as the rule id given to the sorter, so the three must keep
        /// the same order.
        /// </summary>
        private enum SortingRules
        {
            Name,
            Status
        }
        
        /// <summary>
        /// Indexed by SortingRules: entry 0 compares session names, entry 1 compares game status
        /// values.
        /// </summary>
        private static readonly Func<LobbyInfoItem, LobbyInfoItem, int>[] ComparePerSortingRule = new Func<LobbyInfoItem, LobbyInfoItem, int>[]
        {
            (lhs, rhs) => { return lhs.LobbyInfo.SessionName.CompareTo(rhs.LobbyInfo.SessionName); },
            (lhs, rhs) => { return lhs.LobbyInfo.GameStatus.CompareTo(rhs.LobbyInfo.GameStatus); }
        };

        [Header("Sorts")]
        [SerializeField]
        private UIThreeStatesToggle gameNameSortToggle = null;
        [SerializeField]
        private UIThreeStatesToggle gameStatusSortToggle = null;
        
        /// <summary>
        /// Built in LoadSorterToggles and cleared in UnloadSorterToggles, so it is null while the
        /// window is unloaded.
        /// </summary>
        [NonSerialized]
		private UIThreeStatesToggle[] sortTogglesPerRule = null;

        [Header("Items")]
        [SerializeField]
        private UITransform lobbyInfoItemsGroup = null;
        [SerializeField]
        private LobbyInfoItem lobbyInfoItemSample = null;
        /// <summary>
        /// Generate LobbyInfoItem only ONCE. Then bind/unbind to generate less garbage/load time.
        /// </summary>
        private Pool<LobbyInfoItem> lobbyInfoItemsPool;
        /// <summary>
        /// Sorter.
        /// </summary>
        private MultiSorter<LobbyInfoItem> currentLobbySorter = new MultiSorter<LobbyInfoItem>();
        /// <summary>
        /// Items currently shown and in the shown order.
        /// </summary>
        private List<LobbyInfoItem> currentLobbyInfoItems = new List<LobbyInfoItem>();

        [Header("Error")]
        [SerializeField]
        private UIShowable errorPanel = null;
        [SerializeField]
        private UILabel errorMessage = null;
        [SerializeField]
        private UIButton closeErrorPanelButton = null;
        /// <summary>
        /// Request lobby list after the error is closed.
        /// </summary>
        private bool requestLobbyListOnErrorClosed = false;

        [SerializeField]
        private UITextField lobbyIdTextField = null;
        [SerializeField]
        private UIButton lobbyIdPasteButton = null;
        [SerializeField]
        private UIButton lobbyIdConnectButton = null;
        [SerializeField]
        private UIButton mainMenuButton = null;
        [SerializeField]
        private UIButton newGameButton = null;
        [SerializeField]
        private UIButton refreshButton = null;

        /// <summary>
        /// Set while a lobby list request is pending; blocks further requests and the new game
        /// button until the answer arrives.
        /// </summary>
        private bool requestingLobbies = false;
        /// <summary>
        /// Starts at MinValue so the first ShouldRefreshLobby check is already past the interval.
        /// </summary>
        private DateTime lastRequestLobbyDatetime = DateTime.MinValue;
        /// <summary>
        /// Seconds between automatic lobby list requests made from SpecificUpdate.
        /// </summary>
        private double requestLobbyDatetimeIntervall = 60;
        /// <summary>
        /// True while joining a lobby.
        /// </summary>
        private bool joiningLobby = false;

        /// <summary>
        /// An exit event closes the error panel if it is open, otherwise it hides the whole window;
        /// either way the event counts as handled.
        /// </summary>
        public override bool CatchInputEvent(ref InputEvent inputEvent)
        {
            if (base.CatchInputEvent(ref inputEvent))
                return true;

            if (inputEvent.IsExitEvent())
            {
                if (this.errorPanel.Shown)
                {
                    this.HideError();
                    return true;
                }

                WindowsUtils.HideWindow(this, false);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only one item stays expanded: expanding an item collapses all others, and collapsing
        /// passes null so every item collapses.
        /// </summary>
        void LobbyInfoItem.IClient.OnExpandRequested(LobbyInfoItem item, bool state)
        {
            RefreshLobbyInfoItemExpansion(state ? item : null);
        }

        /// <summary>
        /// The list refresh runs first; it returns at once if a request is already pending.
        /// </summary>
        void LobbyInfoItem.IClient.OnJoinRequested(LobbyInfoItem item)
        {
            this.RequestLobbies();

            // An item that is no longer in the current list is stale, so the join is refused and
            // the list is fetched again once the error is closed.
            if (this.currentLobbyInfoItems.Contains(item))
            {
                var lobbyInfo = item.LobbyInfo;
                TryJoinLobby(lobbyInfo.NetworkId);
            }
            else
            {
                this.ShowError("%JoinGameScreenInvalidLobbyTitle", true);
            }

            // Collapses every item whether the join started or not.
            RefreshLobbyInfoItemExpansion(null);
        }

        protected override void SpecificUpdate()
        {
            base.SpecificUpdate();
            
            // Refreshes the list automatically once the interval has passed since the last request
            // was sent.
            if (this.ShouldRefreshLobby())
            {
                this.RequestLobbies();
            }
        }

        /// <summary>
        /// Child buttons and the text field are loaded before base.Load and before any handler is
        /// attached to them.
        /// </summary>
        protected override void Load()
        {
            this.mainMenuButton.LoadIfNecessary();
            this.newGameButton.LoadIfNecessary();
            this.refreshButton.LoadIfNecessary();
            this.closeErrorPanelButton.LoadIfNecessary();
            this.lobbyIdPasteButton.LoadIfNecessary();
            this.lobbyIdConnectButton.LoadIfNecessary();
            this.lobbyIdTextField.LoadIfNecessary();

            base.Load();

            this.mainMenuButton.LeftClick += MenuButton_LeftClick;
            this.newGameButton.LeftClick += NewGameButton_LeftClick;
            this.refreshButton.LeftClick += RefreshButton_LeftClick;
            this.closeErrorPanelButton.LeftClick += ErrorPanelCloseButton_LeftClick;
            this.lobbyIdPasteButton.LeftClick += LobbyIdPasteButton_LeftClick;
            this.lobbyIdConnectButton.LeftClick += LobbyIdConnectButton_LeftClick;
            this.lobbyIdTextField.TextChange += LobbyIdTextField_TextChange;
            this.lobbyIdTextField.TextValidation += LobbyIdTextField_TextValidation;

            // Must run before PostLoad, which looks the status toggle up in sortTogglesPerRule.
            this.LoadSorterToggles();

            // The pool is given the item container and template, plus the callbacks that run when
            // pooled items are created and destroyed.
            this.lobbyInfoItemsPool.Load(
                this.lobbyInfoItemsGroup,
                this.lobbyInfoItemSample,
                LoadInfoItem,
                UnloadInfoItem);
        }
        /// <summary>
        /// Undoes Load in reverse: detaches handlers, then unloads the pool before the base window.
        /// </summary>
        protected override void Unload()
        {
            this.UnloadSorterToggles();

            this.mainMenuButton.LeftClick -= MenuButton_LeftClick;
            this.newGameButton.LeftClick -= NewGameButton_LeftClick;
            this.refreshButton.LeftClick -= RefreshButton_LeftClick;
            this.lobbyIdPasteButton.LeftClick -= LobbyIdPasteButton_LeftClick;
            this.lobbyIdConnectButton.LeftClick -= LobbyIdConnectButton_LeftClick;
            this.closeErrorPanelButton.LeftClick -= ErrorPanelCloseButton_LeftClick;
            this.lobbyIdTextField.TextChange -= LobbyIdTextField_TextChange;
            this.lobbyIdTextField.TextValidation -= LobbyIdTextField_TextValidation;

            this.lobbyInfoItemsPool.Unload();

            base.Unload();
        }

        /// <summary>
        /// Starts with a single sort rule on game status, pushed as if the status toggle had been
        /// switched on.
        /// </summary>
        protected override IEnumerator PostLoad()
        {
            yield return base.PostLoad();
            this.SortToggle_Switch(this.gameStatusSortToggle, true);
        }

        /// <summary>
        /// Releases every shown item back to the pool before Unload unloads the pool.
        /// </summary>
        protected override void PreUnload()
        {
            base.PreUnload();

            this.ClearLobbyInfoItems();
        }

        /// <summary>
        /// Each show resets the sort toggles, hides any error without a pending refetch, asks for a
        /// new list and empties the lobby id field.
        /// </summary>
        protected override void OnBeginShow(bool instant)
        {
            base.OnBeginShow(instant);

            this.RefreshSorterStates();
            // Cleared before HideError so hiding the panel here does not trigger a second list
            // request.
            this.requestLobbyListOnErrorClosed = false;

            this.HideError();
            this.RequestLobbies();
            this.ClearLobbyIdTextField();
        }
        /// <summary>
        /// Collapses items with the same instant flag as the hide and drops keyboard focus from the
        /// lobby id field.
        /// </summary>
        protected override void OnBeginHide(bool instant)
        {
            base.OnBeginHide(instant);

            this.RefreshLobbyInfoItemExpansion(null, instant);

            // remove focus from lobby id field.
            if (this.lobbyIdTextField.Focused)
                Cyrotor.UI.Interactables.UIInteractivityManager.Instance.SetFocus(null);
        }
        /// <summary>
        /// Items are released only once hiding has finished, so they stay visible during the hide
        /// transition.
        /// </summary>
        protected override void OnEndHide(bool instant)
        {
            base.OnEndHide(instant);

            this.ClearLobbyInfoItems();
            this.ClearLobbyIdTextField();
        }

        /// <summary>
        /// Fills a rule-indexed toggle array and attaches the switch handler to each toggle that is
        /// assigned; unassigned toggles are skipped.
        /// </summary>
        private void LoadSorterToggles()
        {
            // Array length follows the enum, currently two entries.
            int sortingRulesCount = Enum.GetValues(typeof(SortingRules)).Length;
            this.sortTogglesPerRule = new UIThreeStatesToggle[sortingRulesCount];
            this.sortTogglesPerRule[(int)SortingRules.Name] = gameNameSortToggle;
            this.sortTogglesPerRule[(int)SortingRules.Status] = gameStatusSortToggle;

            for (int i = 0; i < sortingRulesCount; ++i)
            {
                UIThreeStatesToggle sortToggle = this.sortTogglesPerRule[i];
                if (sortToggle != null)
                {
                    sortToggle.Switch += SortToggle_Switch;
                }
            }
        }
        /// <summary>
        /// Detaches switch handlers from every assigned toggle; a null array means nothing to
        /// detach.
        /// </summary>
        private void UnloadSorterToggles()
        {
            int sortingRulesCount = this.sortTogglesPerRule?.Length ?? 0;
            for (int i = 0; i < sortingRulesCount; ++i)
            {
                UIThreeStatesToggle sortToggle = this.sortTogglesPerRule[i];
                if (sortToggle != null)
                {
                    sortToggle.Switch -= SortToggle_Switch;
                }
            }
            this.sortTogglesPerRule = null;
        }

        /// <summary>
        /// Called by the pool for each item it creates; the item starts hidden until RefreshLobbies
        /// binds and shows it.
        /// </summary>
        private void LoadInfoItem(LobbyInfoItem item)
        {
            // set client in pool because Bind and Unbind are called in the same client context.
            item.Client = this;

            item.UITransform.VisibleSelf = false;
        }
        private void UnloadInfoItem(LobbyInfoItem item)
        {
            item.Client = null;
        }

        /// <summary>
        /// Example: with the 60 second interval, a request sent 61 seconds ago returns true, one
        /// sent 30 seconds ago returns false.
        /// </summary>
        private bool ShouldRefreshLobby()
        {
            return (DateTime.Now - this.lastRequestLobbyDatetime).TotalSeconds > this.requestLobbyDatetimeIntervall;
        }

        /// <summary>
        /// Mirrors the sorter into the toggles: a rule the sorter has no order for shows as
        /// unspecified, otherwise the toggle takes the stored ascending or descending state.
        /// </summary>
        private void RefreshSorterStates()
        {
			int sortingRulesCount = this.sortTogglesPerRule?.Length ?? 0;
            for (int i = 0; i < sortingRulesCount; ++i)
            {
                UIThreeStatesToggle sortToggle = this.sortTogglesPerRule[i];
                if (sortToggle != null)
                {
                    bool state = false;
                    bool state_isSet = this.currentLobbySorter.TryGetOrder(i, out state);
                    sortToggle.Unspecified = !state_isSet;
                    if (state_isSet)
                    {
                        sortToggle.State = state;
                    }
                }
            }
        }

        /// <summary>
        /// Merges the new lobby array into currentLobbyInfoItems in place. The front of the list,
        /// up to refreshedItemsCount, holds the refreshed items; the rest still holds old items,
        /// some of them nulled once reused. Example: old list A,B,C and lobbies C,D. C is found at
        /// 2, its slot nulled and it is inserted at 0, giving C,A,B,null. D is not found from index
        /// 1, so a new item is inserted at 1, giving C,D,A,B,null. Clearing from 2 then releases A
        /// and B and trims the list to C,D.
        /// </summary>
        private void RefreshLobbies(Lobby[] lobbies)
        {
            IMatchmakingService matchmakingService = Services.GetService<IMatchmakingService>();
            if (matchmakingService == null)
            {
                this.ShowError(TextUtils.Localize("%JoinGameScreenErrorTitle",
                    TextUtils.Localize("%JoinGameScreenErrorNoMatchmaking")));
                return;
            }

            // Number of items placed so far, which is also where the next item is inserted and
            // where the search for old items starts.
            int refreshedItemsCount = 0;
            int lobbiesCount = lobbies.Length;
            for (int i = 0; i < lobbiesCount; ++i)
            {
                ref Lobby lobby = ref lobbies[i];

                //skip lobby which are already started
                if (IsLobbyAlreadyStarted(matchmakingService, ref lobby))
                    continue;

                // reuse old item if exists. Else generate one.
                NetworkIdentifier lobbyId = lobby.NetworkIdentifier;
                // Searching only past the refreshed part means a duplicate identifier in the array
                // gets a second, new item rather than taking the one already placed.
                int itemIndex = this.IndexOfLobbyInfoItem(lobbyId, refreshedItemsCount);
                LobbyInfoItem item = null;

                // A reused item keeps its binding; only a pooled item is bound to the lobby and
                // made visible.
                if (itemIndex >= 0)
                {
                    item = currentLobbyInfoItems[itemIndex];

                    // mark the item has no more used.
                    currentLobbyInfoItems[itemIndex] = null;
                }
                else
                {
                    item = lobbyInfoItemsPool.GetOrCreateItem(false);
                    item.Bind(lobbyId, matchmakingService);
                    item.UITransform.VisibleSelf = true;
                }

                // Every kept or new item pulls its current data from the service.
                item.Refresh(matchmakingService);

                // store in the layout order.
                currentLobbyInfoItems.Insert(refreshedItemsCount++, item);
            }

            // Releases old items that no lobby matched and removes the tail, leaving exactly the
            // refreshed items.
            ClearLobbyInfoItems(refreshedItemsCount);
            SortCurrentLobbyInfoItems();
        }

        /// <summary>
        /// Reads the lobby data entry keyed "gs" and parses it as a GameStatus; any status other
        /// than Staging counts as started.
        /// </summary>
        private bool IsLobbyAlreadyStarted(IMatchmakingService matchmakingService, ref Lobby lobby)
        {
            try
            {
                string gameStatusString = matchmakingService.GetLobbyData(lobby.NetworkIdentifier, "gs");
                var isLobbyStarted = (Mercury.Game.GameStatus)System.Enum.Parse(typeof(Mercury.Game.GameStatus), gameStatusString) == Mercury.Game.GameStatus.Staging ? false : true;
                return isLobbyStarted;
            }
            catch
            {
                // A missing or unparsable status throws and lands here, so such lobbies are
                // treated as not started and stay in the list.
                return false;
            }
        }

        /// <summary>
        /// Sets each shown item expanded only if it is the given item; passing null collapses all.
        /// </summary>
        private void RefreshLobbyInfoItemExpansion(LobbyInfoItem expandedItem, bool instant = false)
        {
            int itemCount = this.currentLobbyInfoItems.Count;
            for (int i = 0; i < itemCount; ++i)
            {
                LobbyInfoItem item = this.currentLobbyInfoItems[i];
                item.SetExpanded(item == expandedItem, instant);
            }
        }

        /// <summary>
        /// Sorts with the multi-rule sorter as comparer, then sets each item's sibling index so the
        /// on-screen order matches the list order.
        /// </summary>
        private void SortCurrentLobbyInfoItems()
        {
            // sort array with settings inside
            this.currentLobbyInfoItems.Sort(this.currentLobbySorter);

            int itemCount = this.currentLobbyInfoItems.Count;
            for (int i = 0; i < itemCount; ++i)
            {
                this.currentLobbyInfoItems[i].transform.SetSiblingIndex(i);
            }
        }
        /// <summary>
        /// Returns the first index at or after startingIndex whose item has the given identifier,
        /// or -1; nulled slots are skipped.
        /// </summary>
        private int IndexOfLobbyInfoItem(NetworkIdentifier networkId, int startingIndex = 0)
        {
            int itemCount = this.currentLobbyInfoItems.Count;
            for (int i = startingIndex; i < itemCount; ++i)
            {
                LobbyInfoItem lobbyInfoItem = this.currentLobbyInfoItems[i];
                if (lobbyInfoItem != null && lobbyInfoItem.NetworkIdentifier == networkId)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Hides, unbinds and returns to the pool each item from startingIndex on, skipping slots
        /// nulled during RefreshLobbies, then removes that whole range.
        /// </summary>
        private void ClearLobbyInfoItems(int startingIndex = 0)
        {
            int itemCount = this.currentLobbyInfoItems.Count;
            for (int i = startingIndex; i < itemCount; ++i)
            {
                LobbyInfoItem lobbyInfoItem = this.currentLobbyInfoItems[i];
                if (lobbyInfoItem != null)
                {
                    lobbyInfoItem.UITransform.VisibleSelf = false;
                    lobbyInfoItem.Unbind();
                    lobbyInfoItemsPool.ReleaseItem(lobbyInfoItem);
                }
            }
            // With startingIndex equal to Count, the range is empty and the list stays unchanged.
            this.currentLobbyInfoItems.RemoveRange(startingIndex, itemCount - startingIndex);
        }

        /// <summary>
        /// Showing an error also releases every shown lobby item, so the list is empty behind the
        /// panel.
        /// </summary>
        private void ShowError(string error, bool requestLobbyListOnClose = false)
        {
            this.errorMessage.Text = error;
            this.errorPanel.Show();
            this.ClearLobbyInfoItems();

            this.requestLobbyListOnErrorClosed = requestLobbyListOnClose;
        }
        /// <summary>
        /// Hides the panel, and if the error asked for it, clears the flag and requests the lobby
        /// list once.
        /// </summary>
        private void HideError()
        {
            this.errorPanel.Hide();
            if (this.requestLobbyListOnErrorClosed)
            {
                this.requestLobbyListOnErrorClosed = false;
                this.RequestLobbies();
            }
        }

        /// <summary>
        /// Does nothing while a request is pending; without the matchmaking service it shows an
        /// error instead and leaves the timestamp unchanged.
        /// </summary>
        private void RequestLobbies()
        {
            if (this.requestingLobbies)
                return;

            IMatchmakingService matchmakingService = Services.GetService<IMatchmakingService>();
            if (matchmakingService == null)
            {
                this.ShowError(TextUtils.Localize("%JoinGameScreenErrorTitle",
                    TextUtils.Localize("%JoinGameScreenErrorNoMatchmaking")));
                return;
            }

            this.requestingLobbies = true;
            // New game stays disabled until OnLobbyListRequestAnswered re-enables it.
            this.newGameButton.UITransform.InteractiveSelf = false;
            matchmakingService.RequestLobbyList(OnLobbyListRequestAnswered);
            // The timestamp records when the request was sent, not when it was answered, so the
            // auto refresh interval counts from the send.
            this.lastRequestLobbyDatetime = DateTime.Now;
        }
		
		/// <summary>
		/// Clears the pending flag and re-enables new game before handling success or failure.
		/// </summary>
		private void OnLobbyListRequestAnswered(LobbyListRequested answer)
        {
            this.requestingLobbies = false;
            this.newGameButton.UITransform.InteractiveSelf = true;

            if (answer.Result == MatchmakingResult.Success )
            {
                // Lobbies pass the type and friend filter, then the platform filter, then
                // RefreshLobbies drops those already started.
                Lobby[] filteredLobbyList = FilterValidLobbies(answer.Lobbies);
                filteredLobbyList = FilterExclusivePlatform(filteredLobbyList);
                RefreshLobbies(filteredLobbyList);

                // An empty filtered list shows a no game error, which also clears the items just
                // built; otherwise any open error is hidden.
                if (filteredLobbyList == null || filteredLobbyList.Length == 0)
                {
                    this.ShowError("%JoinGameScreenNoGameAvailableTitle");
                    return;
                }
                this.HideError();
            }
            else
            {
                this.ShowError(TextUtils.Localize("%JoinGameScreenErrorTitle",
                    TextUtils.Localize("%JoinGameScreenErrorMatchmakingFailure")));
            }
        }
		
		/// <summary>
		/// Keeps public lobbies and private lobbies owned by a friend of the local user; every
		/// other lobby type is dropped.
		/// </summary>
		private Lobby[] FilterValidLobbies(Lobby[] lobbies)
        {
            var matchmakingService = Services.GetService<IMatchmakingService>();
            var friendsService = Services.GetService<IFriendsService>();
            var filteredLobbies = new List<Lobby>();
            // One wrapper is rebound to each lobby in turn to read its type and owner.
            var filteredLobby = new Mercury.UI.Wrappers.LobbyInfo();
            foreach (var lobby in lobbies)
            {
                filteredLobby.Bind(lobby.NetworkIdentifier, matchmakingService);
                var isClassicLobby = filteredLobby.LobbyType == LobbyType.Public;
                var isFriendLobby = filteredLobby.LobbyType == LobbyType.Private &&
                    friendsService.IsFriend(filteredLobby.LobbyOwnerCredentials.UserIdentifier);
                if (!isClassicLobby && !isFriendLobby)
                {
                    continue;
                }
                filteredLobbies.Add(lobby);
            }
            return filteredLobbies.ToArray();
        }

        /// <summary>
        /// Keeps lobbies with no exclusive platform or whose exclusive platform matches the
        /// platform the application runs on.
        /// </summary>
        private Lobby[] FilterExclusivePlatform(Lobby[] lobbies)
        {
            var matchmakingService = Services.GetService<IMatchmakingService>();
            var filteredLobbies = new List<Lobby>();
            var filteredLobby = new Mercury.UI.Wrappers.LobbyInfo();
            foreach (var lobby in lobbies)
            {
                filteredLobby.Bind(lobby.NetworkIdentifier, matchmakingService);
                var hasExclusivePlatform = 
                    filteredLobby.ExclusivePlatform == DigitalPlatform.None ||
                    filteredLobby.ExclusivePlatform == Cyrotor.Framework.Application.DigitalPlatform;
                if (!hasExclusivePlatform)
                {
                    continue;
                }
                filteredLobbies.Add(lobby);
            }
            return filteredLobbies.ToArray();
        }

        /// <summary>
        /// Works out failure flags for the lobby id field: empty text gives EmptyLobbyIdentifier,
        /// text that does not parse gives InvalidLobbyIdentifier, and a parsable id gives none.
        /// </summary>
        private void RefreshLobbyIdConnectButton()
        {
            // check fail case
            UIFailureFlags newFailureFlags = UIFailureFlags.None;
            NetworkIdentifier lobbyId = NetworkIdentifier.Zero;
            if (string.IsNullOrEmpty(this.lobbyIdTextField.Text))
            {
                newFailureFlags |= UIFailureFlags.EmptyLobbyIdentifier;
            }
            else if (!NetworkIdentifier.TryParse(this.lobbyIdTextField.Text, out lobbyId))
            {
                newFailureFlags |= UIFailureFlags.InvalidLobbyIdentifier;
            }

            // Connect is usable only for a parsable id while no join is in progress.
            this.lobbyIdConnectButton.UITransform.InteractiveSelf = newFailureFlags == UIFailureFlags.None && !this.joiningLobby;

            // The shared builder is cleared, then filled with the localized description followed
            // by any failure texts, and the result becomes the connect button tooltip.
            Utils.GameUtils.StringBuilder.Clear();
            //tooltip description
            TextUtils.StartLocalize("%JoinGameScreenLobbyIdButtonDescription").
                Translate(Utils.GameUtils.StringBuilder);
            //tooltip failure
            newFailureFlags.GenerateFailures().Translate(Utils.GameUtils.StringBuilder, true);

            //write and add to button 
            this.lobbyIdConnectButton.GetTooltip().Message = Utils.GameUtils.StringBuilder.ToString();
        }

        /// <summary>
        /// Empties the field, resets its validation state and updates the connect button to match
        /// the empty text.
        /// </summary>
        private void ClearLobbyIdTextField()
        {
            this.lobbyIdTextField.ReplaceText(string.Empty);
            this.lobbyIdTextField.ResetState(); //remove invalid/valid flag
            this.RefreshLobbyIdConnectButton();
        }

        /// <summary>
        /// Ignored while a join is already running, and shows an error if the matchmaking service
        /// is missing.
        /// </summary>
        private void TryJoinLobby(NetworkIdentifier networkId)
        {
            if (this.joiningLobby)
                return;

            IMatchmakingService matchmakingService = Services.GetService<IMatchmakingService>();
            if (matchmakingService == null)
            {
                this.ShowError(TextUtils.Localize("%JoinGameScreenErrorTitle",
                    TextUtils.Localize("%JoinGameScreenErrorNoMatchmaking")));
                return;
            }

            this.joiningLobby = true;
            // A fresh lobby list is requested to check the lobby still exists; joiningLobby is
            // cleared after the check whatever its outcome.
            matchmakingService.RequestLobbyList(lobbyListRequested=>
            {
                
                    JoinLobbyIfAvailable(networkId, lobbyListRequested);
                this.joiningLobby = false;
            });
        }
        /// <summary>
        /// Only acts while the window is shown; a failed request or an identifier absent from the
        /// answer shows the invalid lobby error.
        /// </summary>
        private void JoinLobbyIfAvailable(NetworkIdentifier networkId, LobbyListRequested answer)
        {
            if (!base.Shown)
            {
                return;
            }
            if (answer.Result != MatchmakingResult.Success)
            {
                this.ShowError("%JoinGameScreenInvalidLobbyTitle");
                return;
            }

            bool found = false;
			// A null lobby array counts as zero lobbies, so the lobby is reported as not found.
			int lobbiesCount = answer.Lobbies?.Length ?? 0;
            for (int i = 0; i < lobbiesCount; ++i)
            {
                if (answer.Lobbies[i].NetworkIdentifier == networkId)
                {
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                this.ShowError("%JoinGameScreenInvalidLobbyTitle");
                return;
            }

            // push state staging
            IRuntimeService runtimeService = Services.GetService<IRuntimeService>();
            if (runtimeService != null)
            {
                // The staging state receives the lobby identifier as its parameter; without a
                // runtime service nothing happens.
                RuntimeStateLobbyParameter p = new RuntimeStateLobbyParameter(networkId);
                runtimeService.Runtime.FiniteStateMachine.PostStateChange(typeof(Cyrotor.Mercury.Runtime.RuntimeState_Staging), p);
            }
        }

        /// <summary>
        /// Handles both field validation and the connect button: during a join it only refreshes
        /// the button, an unparsable id shows an error, and a parsable id starts a join.
        /// </summary>
        private void ValidateLobbyId()
        {
            if (this.joiningLobby)
            {
                this.RefreshLobbyIdConnectButton();
                return;
            }

            NetworkIdentifier lobbyId = NetworkIdentifier.Zero;
            if (!NetworkIdentifier.TryParse(this.lobbyIdTextField.Text, out lobbyId))
            {
                this.RefreshLobbyIdConnectButton();
                this.ShowError("%JoinGameScreenInvalidLobbyTitle");
            }
            else
            {
                this.TryJoinLobby(lobbyId);
            }

        }

        /// <summary>
        /// Finds the rule from the toggle's position in sortTogglesPerRule, pushes it to the sorter
        /// with the toggle state and its comparer, then updates all toggles and re-sorts.
        /// </summary>
        private void SortToggle_Switch(IUIToggle source, bool state)
        {
            int sortIndex = Array.IndexOf(this.sortTogglesPerRule, source);
		
            this.currentLobbySorter.PushRule(sortIndex, state, ComparePerSortingRule[sortIndex]);

            this.RefreshSorterStates();
            this.SortCurrentLobbyInfoItems();
        }

        private void ErrorPanelCloseButton_LeftClick(IUIButton button)
        {
            this.HideError();
        }
        private void MenuButton_LeftClick(IUIButton button)
        {
            WindowsUtils.HideWindow(this, true);
        }

        /// <summary>
        /// Ignored while a lobby request is pending; otherwise hides the window and posts a staging
        /// state for a new public lobby.
        /// </summary>
        private void NewGameButton_LeftClick(IUIButton button)
        {
            if(this.requestingLobbies)
                return;

            WindowsUtils.HideWindow(this, true);
            IRuntimeService runtimeService = Services.GetService<IRuntimeService>();
            if (runtimeService != null)
            {
                RuntimeStateLobbyTypeParameter p = new RuntimeStateLobbyTypeParameter(LobbyType.Public);
                runtimeService.Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_Staging), p);
            }
        }

        private void RefreshButton_LeftClick(IUIButton button)
        {
            this.RequestLobbies();
        }

        /// <summary>
        /// Fires on text validation in the field, running the same path as the connect button.
        /// </summary>
        private void LobbyIdTextField_TextValidation(IUITextField source, string text)
        {
            ValidateLobbyId();
        }
        private void LobbyIdTextField_TextChange(IUITextField source, string text)
        {
            RefreshLobbyIdConnectButton();
        }
        private void LobbyIdConnectButton_LeftClick(IUIButton source)
        {
            ValidateLobbyId();
            
        }
        /// <summary>
        /// Replaces the field with the system clipboard text and re-checks the connect button for
        /// the new text.
        /// </summary>
        private void LobbyIdPasteButton_LeftClick(IUIButton button)
        {
            this.lobbyIdTextField.ReplaceText(GUIUtility.systemCopyBuffer);
            RefreshLobbyIdConnectButton();
        }
    }
}

/*
 * Shows one lobby in a lobby list and relays the player's expand and join requests. A single
 * LobbyInfo is attached to a network id by Bind, and Refresh first updates it from the matchmaking
 * service, then rewrites the labels, the join button's enabled state and tooltip, and the DLC list
 * from it. The item does not act on expand or join clicks itself; it forwards them to its IClient.
 * The expandable section animates through a showable whose height limits are recomputed whenever
 * the advanced content group changes size. Items sort by session name.
 */
using System;
using System.Collections.Generic;
using Cyrotor.Framework.Matchmaking;
using Cyrotor.Framework.Networking;
using Cyrotor.Mercury.DigitalDistribution;
using Cyrotor.Mercury.Game;
using Cyrotor.Mercury.UI.Wrappers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;
using Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI
{
    public class LobbyInfoItem : UIComponent, IComparable<LobbyInfoItem>
    {
        /// <summary>
        /// Set from outside and not serialized; while it is null, expand and join requests are
        /// dropped.
        /// </summary>
        [NonSerialized]
        public IClient Client;

        [Header("Basics"), SerializeField]
        private UILabel lobbyNameLabel;
        [SerializeField]
        private UILabel numberOfPlayersLabel;
        [SerializeField]
        private UILabel gameStatusLabel;

        [Header("Advanced"), SerializeField]
        private UIShowable advancedShowable;
        [SerializeField]
        private UITransform advancedContentGroup;
        [SerializeField]
        private UITransform downloadableContentsGroup;
        [SerializeField]
        private UILabel downloadableContentSample;
        [SerializeField]
        private UILabel applicationVersionLabel;
        [SerializeField]
        private UIToggle expandToggle;
        [SerializeField]
        private UIButton joinButton;

        /// <summary>
        /// Kept for the item's lifetime and passed to the DLC helper on each refresh together with
        /// the group and the sample label.
        /// </summary>
        private readonly List<UILabel> allDownloadableContents = new List<UILabel>();

        /// <summary>
        /// One instance per item; Bind and Unbind re-point it rather than replacing it.
        /// </summary>
        private readonly LobbyInfo lobby = new LobbyInfo();

        /// <summary>
        /// Written by CanJoinLobby on each refusal and read afterwards to build the join button's
        /// tooltip key.
        /// </summary>
        private string joinLobbyFailureMessage = string.Empty;
        public LobbyInfo LobbyInfo => lobby;
        public NetworkIdentifier NetworkIdentifier => lobby.NetworkId;

        public void Bind(NetworkIdentifier networkId, IMatchmakingService matchmakingService)
        {
            lobby.Bind(networkId, matchmakingService);
        }

        public void Unbind()
        {
            lobbyNameLabel.Text = string.Empty;
            lobby.Unbind();
        }

        /// <summary>
        /// The lobby must be refreshed first, because every label below reads from it.
        /// </summary>
        public void Refresh(IMatchmakingService matchmakingService)
        {
            lobby.Refresh(matchmakingService);
            RefreshLobbyInfoValues();
        }

        public void SetExpanded(bool isExpanded, bool instant = false)
        {
            advancedShowable.UpdateVisibility(isExpanded, instant);
            expandToggle.State = isExpanded;
        }

        /// <summary>
        /// Uses string CompareTo on session names; this item's SessionName must be non-null.
        /// </summary>
        int IComparable<LobbyInfoItem>.CompareTo(LobbyInfoItem other)
        {
            return lobby.SessionName.CompareTo(other.lobby.SessionName);
        }

        /// <summary>
        /// Child components are loaded before the base load so that the sizes read by
        /// SetupAdvancedContentSize are available.
        /// </summary>
        protected override void Load()
        {
            expandToggle.LoadIfNecessary();
            joinButton.LoadIfNecessary();
            expandToggle.LoadIfNecessary();
            advancedShowable.LoadIfNecessary();
            advancedContentGroup.LoadIfNecessary();

            base.Load();

            this.advancedContentGroup.PositionOrSizeChange += this.AdvancedContentGroup_PositionOrSizeChange;
            this.SetupAdvancedContentSize();

            this.expandToggle.Switch += this.ExpandToggle_Switch;
            this.joinButton.LeftClick += this.JoinButton_LeftClick;

            // Double-click to join is wired only when the build's accessibility is at or below
            // Debug; Unload tests the same condition so the handler is removed exactly when it was
            // added.
            if (Cyrotor.Framework.Application.Version.Accessibility <= Cyrotor.Framework.ApplicationAccessibility.Debug)
                this.expandToggle.DoubleLeftClick += this.ExpandToggle_DoubleLeftClick;
        }

        protected override void Unload()
        {
            if (Cyrotor.Framework.Application.Version.Accessibility <= Cyrotor.Framework.ApplicationAccessibility.Debug)
                this.expandToggle.DoubleLeftClick -= this.ExpandToggle_DoubleLeftClick;

            this.expandToggle.Switch -= this.ExpandToggle_Switch;
            this.joinButton.LeftClick -= this.JoinButton_LeftClick;

            this.advancedContentGroup.PositionOrSizeChange -= this.AdvancedContentGroup_PositionOrSizeChange;

            base.Unload();
        }

        private void SetupAdvancedContentSize()
        {
            // The expanded height is the showable's top offset plus the content height, e.g. Top
            // 40 and content 120 give 160. It is written into the show animation's height maximum
            // and the hide animation's height minimum.
            float height = this.advancedShowable.UITransform.Top + this.advancedContentGroup.Height;
            this.advancedShowable.ShowAnimator.FindItem<float>(Cyrotor.UI.Styles.ItemIdentifiers.Height, this.UITransform).Max = height;
            this.advancedShowable.HideAnimator.FindItem<float>(Cyrotor.UI.Styles.ItemIdentifiers.Height, this.UITransform).Min = height;

            // When the section is already visible, the height is applied directly.
            if (this.advancedShowable.Visibility == UIShowable.VisibilityState.Visible)
                this.UITransform.Height = height;
        }

        private void RefreshLobbyInfoValues()
        {
            // CanJoinLobby must run before the tooltip is set, because it stores the failure
            // reason, e.g. "SessionFull" yields "%JoinGameScreen_SessionFull".
            this.joinButton.UITransform.InteractiveSelf = this.CanJoinLobby();

            if (!this.joinButton.UITransform.InteractiveSelf)
            {
                this.joinButton.UITransform.GetTooltip().Message = "%JoinGameScreen_" + joinLobbyFailureMessage;
            }
            else
            {
                this.joinButton.UITransform.GetTooltip().Message = "%JoinGameScreenJoinButtonDescription";
            }

            this.lobbyNameLabel.Text = Utils.TextUtils.Localize("%JoinGameScreenSessionNameFormat", this.lobby.SessionName);
            this.numberOfPlayersLabel.Text = Utils.FormatUtils.FormatRatio(lobby.OccupiedSlotCount, (int)lobby.SlotsCount);

            this.applicationVersionLabel.Text = this.lobby.ApplicationVersion;


            // A positive turn shows the turn number; otherwise the status title key is built from
            // the enum name, e.g. Staging gives "%GameStatusStagingTitle", which is localized and
            // then inserted into the status format.
            if (lobby.GameTurn > 0)
            {
                this.gameStatusLabel.Text = Utils.TextUtils.Localize("%JoinGameScreenTurnNumberFormat", this.lobby.GameTurn);
            }
            else
            {
                this.gameStatusLabel.Text = Utils.TextUtils.Localize("%JoinGameScreenGameStatusFormat", Utils.TextUtils.Localize("%GameStatus" + this.lobby.GameStatus.ToString() + "Title"));
            }

            RefreshDownloadableContents();
        }

        /// <summary>
        /// Checks run in order. Lobbies that allow spectators can be joined only in Staging,
        /// whatever the slot count. Otherwise Loading, any other non-Staging status and a full
        /// lobby refuse in turn, e.g. Staging with 4 of 4 slots taken gives "SessionFull".
        /// </summary>
        private bool CanJoinLobby()
        {
            if (lobby.AllowSpectators)
            {
                if (lobby.GameStatus == GameStatus.Staging)
                {
                    return true;
                }

                this.joinLobbyFailureMessage = "SpectatorNotAllowedInGame";
                return false;
            }

            if (lobby.GameStatus == GameStatus.Loading)
            {
                this.joinLobbyFailureMessage = "SessionLoading";
                return false;
            }

            if(lobby.GameStatus != GameStatus.Staging)
            {
                this.joinLobbyFailureMessage = "HotJoinDisabled";
                return false;
            }

            if (lobby.OccupiedSlotCount < lobby.SlotsCount)
            {
                return true;
            }

            this.joinLobbyFailureMessage = "SessionFull";
            return false;
        }

        private void RefreshDownloadableContents()
        {
            DownloadableContentsHelper.RefreshDLCsList(this.allDownloadableContents, this.downloadableContentsGroup, this.downloadableContentSample, global::Cyrotor.Framework.Services.GetService<IDownloadableContentService>(), lobby.Dlcs);
        }

        /// <summary>
        /// Only size changes made while the item is loaded trigger a recompute; position-only moves
        /// are ignored.
        /// </summary>
        private void AdvancedContentGroup_PositionOrSizeChange(Boolean positionChanged, Boolean sizeChanged)
        {
            if (this.Loaded && sizeChanged)
                this.SetupAdvancedContentSize();
        }

        /// <summary>
        /// Expansion is not applied here; the showable changes only when SetExpanded is called.
        /// </summary>
        private void ExpandToggle_Switch(IUIToggle toggle, Boolean state)
        {
            this.Client?.OnExpandRequested(this, state);
        }

        /// <summary>
        /// Uses the same rule as the join button's enabled state, so a double-click on a lobby that
        /// cannot be joined sends nothing.
        /// </summary>
        private void ExpandToggle_DoubleLeftClick(IUIToggle toggle, Boolean state)
        {
            if (this.CanJoinLobby())
                this.Client?.OnJoinRequested(this);
        }

        private void JoinButton_LeftClick(IUIButton source)
        {
            this.Client?.OnJoinRequested(this);
        }

        /// <summary>
        /// Implemented by the owner of the list, which decides how to handle expand and join
        /// requests from each item.
        /// </summary>
        public interface IClient
        {
            void OnExpandRequested(LobbyInfoItem item, Boolean state);
            void OnJoinRequested(LobbyInfoItem item);
        }
    }
}

/*
 * Shows one chat participant as a row with a name label in the user's color, a whisper button and
 * a mute toggle backed by the digital distribution service's blacklist. A container binds the row
 * to a member and a chat window. Refresh then reads both to fill the label, and for the local
 * player it hides the toggle and disables the button. Load attaches the click and switch handlers
 * once the child controls are loaded, and Unload detaches them. Switching the toggle adds or
 * removes the member's credentials in the blacklist and swaps the tooltip key.
 */
using System;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.Framework;
using Cyrotor.Framework.Localization;
using Cyrotor.Framework.Session;
using Cyrotor.Framework.DigitalDistribution;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    public class ChatParticipantLine : UIComponent
    {
        /// <summary>
        /// Tooltip messages take these localization keys rather than display text.
        /// </summary>
        private static string whisperButtonLocalizationKey = "%ChatWindowWhisperButtonDescription";
        private static string muteButtonLocalizationKey = "%ChatWindowMuteButtonDescription";
        private static string unmuteButtonLocalizationKey = "%ChatWindowUnmuteButtonDescription";

        [SerializeField]
        private UILabel participantLabel;

        [SerializeField]
        private UIButton lineButton;

        [SerializeField]
        private UIToggleDisk muteToggle;

        private Member member;
        private ChatWindow chatWindow;

        /// <summary>
        /// Refresh and both handlers read these fields, so Bind must come before any of them.
        /// Unbind nulls the fields, and a Refresh after it throws a NullReferenceException.
        /// </summary>
        public void Bind(Member member, ChatWindow chatWindow)
        {
            this.member = member;
            this.chatWindow = chatWindow;

            this.Refresh();
        }

        public void Unbind()
        {
            this.member = null;
            this.chatWindow = null;
        }

        public void Refresh()
        {
            this.participantLabel.Text = this.chatWindow.GetUserName(this.member.NetworkIdentifier);
            this.participantLabel.Color = this.chatWindow.GetUserColor(this.member.NetworkIdentifier);

            bool isLocalPlayer = this.chatWindow.IsLocalPlayer(this.member);
            this.muteToggle.UITransform.VisibleSelf = !isLocalPlayer;

            this.lineButton.UITransform.InteractiveSelf = !isLocalPlayer;
            // The local player's row gets an empty tooltip because its whisper button is not
            // interactive.
            this.lineButton.GetTooltip().Message = !isLocalPlayer ? whisperButtonLocalizationKey : string.Empty;

            // This checks the visibility set just above, so only other players' rows query the
            // blacklist. For example, a remote member already on the blacklist gets State true and
            // the unmute key.
            if (this.muteToggle.UITransform.VisibleSelf)
            {
                IDigitalDistributionService digitalDistributionService = Services.GetService<IDigitalDistributionService>();
                this.muteToggle.State = digitalDistributionService.BlackList.Contains(this.member.UserCredentials);
                this.muteToggle.GetTooltip().Message = this.muteToggle.State ? unmuteButtonLocalizationKey : muteButtonLocalizationKey;
            }
        }

        /// <summary>
        /// The child controls are loaded before base.Load, so they are ready when the handlers are
        /// attached.
        /// </summary>
        protected override void Load()
        {
            this.lineButton.LoadIfNecessary();
            this.muteToggle.LoadIfNecessary();

            base.Load();

            this.lineButton.LeftClick += LineButton_LeftClick;
            this.muteToggle.Switch += MuteToggle_Switch;
        }

        protected override void Unload()
        {
            this.lineButton.LeftClick -= LineButton_LeftClick;
            this.muteToggle.Switch -= MuteToggle_Switch;

            base.Unload();
        }

        private void LineButton_LeftClick(IUIButton lineButton)
        {
            this.chatWindow.StartWhisper(this.member);
        }

        private void MuteToggle_Switch(IUIToggle muteToggle, bool state)
        {
            IDigitalDistributionService digitalDistributionService = Services.GetService<IDigitalDistributionService>();

            bool alreadyMuted = digitalDistributionService.BlackList.Contains(this.member.UserCredentials);
            // state is the toggle's new value: true adds the credentials and false removes them.
            if(state)
                digitalDistributionService.BlackList.Add(this.member.UserCredentials);
            else
                digitalDistributionService.BlackList.Remove(this.member.UserCredentials);

            // The tooltip names the opposite action, so a muted row offers unmute.
            this.muteToggle.GetTooltip().Message = state ? unmuteButtonLocalizationKey : muteButtonLocalizationKey;
        }
    }
}

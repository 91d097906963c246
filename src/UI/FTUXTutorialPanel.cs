/*
 * Shows the profile-choice step of the first-time flow as one card for each valid profile config.
 * It also holds a next button that depends on the current profile and a button that opens
 * accessibility settings. PostLoad builds the cards once from FTUXScreen's static config table.
 * OnProfileChanged, which runs on every show, marks the card matching the screen's current profile
 * and refreshes both buttons. Cards change the profile through their own screen reference, and the
 * buttons send requests to the IFTUXScreen stored in PostLoad.
 */
using System;
using System.Text;
using Cyrotor;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Animations.Scene;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Mappers;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Tooltips;
using Cyrotor.UI.Windows;
using UnityEngine;
using UnityEngine.UI;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    public class FTUXTutorialPanel : UIShowable
    {
        public bool HasBeenShownOnce { get; private set; }

        public void PostLoad(IFTUXScreen client)
        {
            // Children are reserved for every config slot, valid or not, because validity is
            // checked only inside the loop.
            int profileCount = (FTUXScreen.ProfileConfigsPerProfileIndex != null) ? FTUXScreen.ProfileConfigsPerProfileIndex.Length : 0;
            this.profileCardsGroup.ReserveChildren(profileCount, this.profileCardSample.transform, "Item");
            FTUXTutorialPanel_ProfileCard[] profileCards = this.profileCardsGroup.GetComponentsInChildren<FTUXTutorialPanel_ProfileCard>();
            int cardCount = 0;
            for (int i = 0; i < profileCount; i++)
            {
                // Index i is the config's position in the table and is cast to the card's Profiles
                // value. Invalid configs use no card. Example: with three slots where slot 1 is
                // invalid, cards 0 and 1 get profiles 0 and 2.
                ref FTUXScreen.ProfileConfig config = ref FTUXScreen.ProfileConfigsPerProfileIndex[i];
                if (config.IsValid)
                {
                    FTUXTutorialPanel_ProfileCard profileCard = profileCards[cardCount++];
                    profileCard.Bind((FTUXScreen.Profiles)i, ref config, client);
                    profileCard.UITransform.VisibleSelf = true;
                }
            }
            // allProfileCards keeps only the bound cards, in table order. Array.Resize creates the
            // array when it is null.
            Array.Resize<FTUXTutorialPanel_ProfileCard>(ref this.allProfileCards, cardCount);
            Array.Copy(profileCards, this.allProfileCards, cardCount);
            // Carries on from cardCount and hides every remaining child, including any children
            // beyond the number of configs.
            for (int j = profileCards.Length; cardCount < j; cardCount++)
            {
                profileCards[cardCount].UITransform.VisibleSelf = false;
            }
            // client is stored last. The cards already received it through Bind.
            this.client = client;
        }

        public void PreUnload()
        {
            this.client = null;
            int cardCount = (this.allProfileCards != null) ? this.allProfileCards.Length : 0;
            // Only the cards in allProfileCards are unbound here. The surplus ones were already
            // hidden in PostLoad.
            for (int i = 0; i < cardCount; i++)
            {
                FTUXTutorialPanel_ProfileCard profileCard = this.allProfileCards[i];
                profileCard.UITransform.VisibleSelf = false;
                profileCard.Unbind();
            }
        }

        public void OnProfileChanged()
        {
            FTUXScreen.Profiles currentProfile = this.client.CurrentProfile;
            int cardCount = (this.allProfileCards != null) ? this.allProfileCards.Length : 0;
            for (int i = 0; i < cardCount; i++)
            {
                FTUXTutorialPanel_ProfileCard profileCard = this.allProfileCards[i];
                // Each card is switched on when its profile equals the current one and off
                // otherwise.
                profileCard.State = (profileCard.Profile == currentProfile);
            }
            this.RefreshButtons();
        }

        protected override void OnBeginShow(bool instant)
        {
            base.OnBeginShow(instant);
            if (this.HasBeenShownOnce)
            {
                this.longShowAnimator.ResetAtRatio(1f, true);
            }
            else
            {
                this.HasBeenShownOnce = true;
                this.longShowAnimator.ResetAtRatio(0f, true);
                this.longShowAnimator.Play();
            }
            // Runs on every show, so the cards and buttons match the screen's profile at that
            // moment.
            this.OnProfileChanged();
        }

        protected override void OnEndShow(bool instant)
        {
            base.OnEndShow(instant);
        }

        protected override void Load()
        {
            this.nextButton.LoadIfNecessary();
            this.accessibilitySettingsButton.LoadIfNecessary();
            base.Load();
            this.nextButton.LeftClick += this.NextButton_LeftClick;
            this.accessibilitySettingsButton.LeftClick += this.AccessibilitySettingsButton_LeftClick;
        }

        protected override void Unload()
        {
            this.nextButton.LeftClick -= this.NextButton_LeftClick;
            this.accessibilitySettingsButton.LeftClick -= this.AccessibilitySettingsButton_LeftClick;
            base.Unload();
        }

        private void RefreshButtons()
        {
            UIFailureFlags failureFlags = (UIFailureFlags)0L;
            // The next button works only while the current profile config is valid. The failure
            // flag adds the reason to the tooltip.
            if (!this.client.CurrentProfileConfig.IsValid)
            {
                failureFlags |= (UIFailureFlags)8589934592L;
            }
            this.nextButton.UITransform.InteractiveSelf = (failureFlags == (UIFailureFlags)0L);
            GameUtils.StringBuilder.Clear();
            GameUtils.StringBuilder.Append(TextUtils.Localize("%FTUXScreenNextButtonDescription", false));
            FailureUtils.GenerateFailures<UIFailureFlags>(failureFlags).Translate(GameUtils.StringBuilder, true);
            this.nextButton.GetTooltip().Message = GameUtils.StringBuilder.ToString();
            // The accessibility button is always interactive, with a fixed localized tooltip.
            this.accessibilitySettingsButton.UITransform.InteractiveSelf = true;
            this.accessibilitySettingsButton.GetTooltip().Message = TextUtils.Localize("%FTUXScreenAccessibilityButtonDescription", false);
        }

        private void NextButton_LeftClick(IUIButton source)
        {
            this.client.RequestNext();
        }

        private void AccessibilitySettingsButton_LeftClick(IUIButton obj)
        {
            this.client.RequestAccessibilitySettings();
        }

        [SerializeField]
        private UITransform profileCardsGroup;

        [SerializeField]
        private FTUXTutorialPanel_ProfileCard profileCardSample;

        /// <summary>
        /// Only the bound cards, sized in PostLoad and read by OnProfileChanged and PreUnload.
        /// </summary>
        [NonSerialized]
        private FTUXTutorialPanel_ProfileCard[] allProfileCards;

        [SerializeField]
        private UIAnimatorComponent longShowAnimator;

        [SerializeField]
        private UIButton nextButton;

        [SerializeField]
        private UIButton accessibilitySettingsButton;

        private IFTUXScreen client;
    }
}

/*
 * Shows one persona strength as a selectable card. Bind fills the title, picture, description and
 * quality text from the strength's UI mapper and records StrengthIndex. Refresh sets the toggle,
 * interactivity, tooltip and style tags from the strength's availability flags. Unbind clears the
 * text and picture and resets StrengthIndex to -1. Load subscribes to the toggle's Switch event
 * and Unload removes that subscription; while subscribed, each switch is forwarded through
 * OnItemInteraction with the new state.
 */
using Cyrotor.Framework;
using Cyrotor.Mercury.Persona;
using Cyrotor.Mercury.Session;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using System;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    public class ProfilePersonaPanel_StrengthCard : UIComponent
    {
        /// <summary>
        /// Raised from the toggle handler with this card and the toggle's new state; receivers can
        /// read StrengthIndex to tell which strength was switched.
        /// </summary>
        public Action<ProfilePersonaPanel_StrengthCard, bool> OnItemInteraction;

        [SerializeField]
        private UILabel titleLabel;

        [SerializeField]
        private UILabel qualityLabel;

        [SerializeField]
        private UILabel descriptionLabel;

        [SerializeField]
        private UIAbstractImage picto;

        [SerializeField]
        private UIToggle strengthToggle;

        [SerializeField]
        private UITooltip tooltip;

        [SerializeField]
        private StyleAdditionalTagListeners styleTagsListeners;

        /// <summary>
        /// -1 means no strength is bound; Bind sets it and Unbind resets it.
        /// </summary>
        public int StrengthIndex { get; private set; } = -1;

        public void Bind(int strengthIndex, ref AvailableStrength availableStrength, IDatabase<PersonaStrengthDefinition> personaStrengthDefinitionDatabase)
        {
            this.StrengthIndex = strengthIndex;
            UIMapper strengthUIMapper = Utils.DataUtils.GetUIMapper(availableStrength.ElementName);
            // Without a UI mapper, the title shows error text naming the element and the picture
            // is cleared, but the description and quality lines below are still filled.
            if (strengthUIMapper != null)
            {
                string strengthTitle = Utils.TextUtils.Localize(strengthUIMapper.Title, false);
                this.titleLabel.Text = Utils.TextUtils.Localize("%PersonaMenu_StrengthsCardTitle", strengthTitle, false);
                this.picto.Texture = strengthUIMapper.GetImage(DataUtils.ImageSize.Picto);
            }
            else
            {
                this.titleLabel.Text = Utils.TextUtils.ErrorText(string.Format("Missing UIMapper '{0}'", availableStrength.ElementName));
                this.picto.Texture = UITexture.None;
            }
            this.descriptionLabel.Text = this.GetStrengthDescription(availableStrength.ElementName);
            // The quality is passed as a float parameter to the localized quality format.
            this.qualityLabel.Text = Utils.TextUtils.Localize("%PersonaMenu_StrengthsCardQuality", (float)availableStrength.StrengthQuality, false);
        }

        public void Unbind()
        {
            this.titleLabel.Text = string.Empty;
            this.qualityLabel.Text = string.Empty;
            this.descriptionLabel.Text = string.Empty;
            this.picto.Texture = UITexture.None;
            this.StrengthIndex = -1;
        }

        public void Refresh(ref AvailableStrength availableStrength)
        {
            // The toggle is on when the strength already holds a persona slot (IndexInPersona of 0
            // or more); a negative index means it is not in the persona.
            this.strengthToggle.State = (availableStrength.IndexInPersona >= 0);
            // Any set flag disables interaction. InPersonaIsFull alone gives noMoreSlot; other
            // flags without it give notCompatible; if InPersonaIsFull is set together with other
            // flags, only noMoreSlot is true, so Refresh never sets both.
            bool hasFailure = availableStrength.FailureFlags != 0;
            bool noMoreSlot = (availableStrength.FailureFlags & PersonaElementAvailableFailureFlag.InPersonaIsFull) != 0;
            bool notCompatible = hasFailure && !noMoreSlot;
            this.UITransform.InteractiveSelf = !hasFailure;
            // The tooltip lists the translated failures generated from the same flags.
            this.tooltip.Message = FailureUtils.GenerateFailures<PersonaElementAvailableFailureFlag>(availableStrength.FailureFlags).Translate(true);
            this.RefreshStyle(noMoreSlot, notCompatible);
        }

        protected override void Load()
        {
            ((UIBehaviour)this.strengthToggle).LoadIfNecessary();
            base.Load();
            this.strengthToggle.Switch += this.StrengthToggle_Switch;
            this.styleTagsListeners.Reload();
        }

        protected override void Unload()
        {
            this.styleTagsListeners.Unload();
            this.strengthToggle.Switch -= this.StrengthToggle_Switch;
            base.Unload();
        }

        private void RefreshStyle(bool noMoreSlot, bool notCompatible)
        {
            // Old tags are cleared so that tags from a previous Refresh do not linger when the
            // flags change.
            this.styleTagsListeners.ClearTags(false, false);
            if (noMoreSlot)
            {
                this.styleTagsListeners.AddTag(ProfilePersonaPanel.NoMoreSlotTag, false, false);
            }
            if (notCompatible)
            {
                this.styleTagsListeners.AddTag(ProfilePersonaPanel.NotCompatibleTag, false, false);
            }
            this.styleTagsListeners.ApplyTags(false);
        }

        private string GetStrengthDescription(StaticString strengthName)
        {
            return Utils.DataUtils.GetDescription(strengthName);
        }

        private void StrengthToggle_Switch(IUIToggle toggle, bool state)
        {
            this.OnItemInteraction(this, state);
        }
    }
}

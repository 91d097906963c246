/*
 * Shows one bias or strength as a picture with a title-and-description tooltip. Every typed Bind
 * overload reduces to a name and a quality. The name-and-quality Bind looks up the UI mapper to
 * set the picture, the tooltip title, the description and a points line. The tooltip is bound once
 * in Load to tooltipTarget, which the Bind methods edit in place. Unbind clears tooltipTarget and
 * hides the picture.
 */
using Cyrotor.Mercury.Persona;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    public class ProfileScreen_PersonaAttributeItem : UIComponent
    {
        [SerializeField]
        private UIAbstractImage picto;

        [SerializeField]
        private UITooltip tooltip;

        /// <summary>
        /// Shared with the tooltip from Load on; it is replaced by nothing, only cleared or
        /// refilled.
        /// </summary>
        private TitleAndDescription tooltipTarget = new TitleAndDescription();

        public void Unbind()
        {
            this.tooltipTarget.Clear();
            this.picto.Texture = UITexture.None;
            this.picto.UITransform.VisibleSelf = false;
        }

        /// <summary>
        /// The description key is chosen by attribute type; the picture is not touched.
        /// </summary>
        public void BindEmptySlot(OutgameUtils.PersonaAttributeType type)
        {
            this.tooltipTarget.Title = string.Empty;
            this.tooltipTarget.Description = this.GetEmptySlotDescription(type);
            this.tooltipTarget.DebugInfo = string.Empty;
        }

        public void Bind(StaticString uiMapperName, int quality)
        {
            UIMapper uimapper = Utils.DataUtils.GetUIMapper(uiMapperName);
            // A missing mapper gives error text naming the mapper for the title and error text for
            // the description; a present mapper's description is localized.
            string title = ((uimapper != null) ? uimapper.Title : null) ?? Utils.TextUtils.ErrorText(uiMapperName.ToString());
            string descriptionText = (uimapper != null) ? Utils.TextUtils.Localize(uimapper.Description, false) : Utils.TextUtils.ErrorText("Missing UIMapper");
            this.picto.Texture = (uimapper != null) ? uimapper.GetImage(DataUtils.ImageSize.Picto) : UITexture.None;
            // Visibility follows whether the texture reference is defined rather than whether the
            // mapper was found.
            this.picto.UITransform.VisibleSelf = this.picto.TextureRef.IsDefined;
            this.tooltipTarget.Title = title;
            this.tooltipTarget.DebugInfo = uiMapperName.ToString();
            // The quality is passed as a parameter of the localized quality key, with "+ {0} PTS"
            // given to Translate; under that format, quality 3 reads "+ 3 PTS".
            string qualityLine = Utils.TextUtils.StartLocalize("%PersonaMenu_BiasCardQuality", 1).AddParam(quality.ToString(), (float)quality, true).Translate("+ {0} PTS");
            // The tooltip body is the description, a blank line, and then the points line.
            this.tooltipTarget.Description = descriptionText + "\n\n" + qualityLine;
        }

        public void Bind(AvailableBias availableBias)
        {
            this.Bind(availableBias.ElementName, availableBias.BiasQuality);
        }

        public void Bind(PersonaBiasDefinition biasDefinition)
        {
            this.Bind(biasDefinition.Name, biasDefinition.BiasQuality);
        }

        public void Bind(AvailableStrength availableStrength)
        {
            this.Bind(availableStrength.ElementName, availableStrength.StrengthQuality);
        }

        public void Bind(PersonaStrengthDefinition strengthDefinition)
        {
            this.Bind(strengthDefinition.Name, strengthDefinition.StrengthQuality);
        }

        protected override void Load()
        {
            this.tooltip.LoadIfNecessary();
            base.Load();
            this.tooltip.Bind(TooltipUtils.TitleAndDescription, this.tooltipTarget, null);
        }

        protected override void Unload()
        {
            this.tooltip.Unbind(true);
            base.Unload();
        }

        private string GetEmptySlotDescription(OutgameUtils.PersonaAttributeType type)
        {
            // Only Bias and Strength have empty-slot text; any other type, such as Archetype, logs
            // an error and leaves the description empty.
            switch (type)
            {
                case OutgameUtils.PersonaAttributeType.Bias:
                    return "%ProfilePersona_BiasEmptySlotDescription";
                case OutgameUtils.PersonaAttributeType.Strength:
                    return "%ProfilePersona_StrengthEmptySlotDescription";
            }
            Diagnostics.LogError(string.Format("[ProfileScreen] Invalid {0} type '{1}'.", base.GetType().Name, type)); return string.Empty;
        }
    }
}

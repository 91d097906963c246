/*
 * Shows a unit definition's class (icon, label and tooltip) and its optional specialty (label and
 * tooltip). PostLoad binds the two tooltips once to tooltip target objects owned by this
 * component. Bind then writes text into those same objects, so the tooltips show new values
 * without being bound again. Refresh does nothing when the definition name is unchanged and
 * otherwise runs Unbind then Bind, and PreUnload releases the tooltips.
 */
namespace Cyrotor.Mercury.UI
{
    using System;
    using Cyrotor;
    using Diagnostics = Cyrotor.Diagnostics;
    using Cyrotor.Mercury.Data.Simulation;
    using Cyrotor.Mercury.UI.Helpers;
    using Cyrotor.Mercury.UI.Tooltips;
    using Cyrotor.UI;
    using Cyrotor.UI.Renderers;
    using Cyrotor.UI.Interactables;

    public class UnitManagementPanel_ClassAndSpecialty : UIComponent
    {
        // FIELDS -----------------------------------------------------------------
        [UnityEngine.SerializeField] private UIAbstractImage unitClassIcon;
        [UnityEngine.SerializeField] private UILabel unitClassLabel;
        [UnityEngine.SerializeField] private UITooltip unitClassTooltip;
        [UnityEngine.SerializeField] private UILabel unitSpecialtyLabel;
        [UnityEngine.SerializeField] private UITooltip unitSpecialtyTooltip;
        /// <summary>
        /// These targets are created with the component and kept for its whole lifetime. The
        /// bindings made in PostLoad therefore stay valid across Bind and Unbind, which only change
        /// or clear what the targets contain.
        /// </summary>
        [NonSerialized] private TitleAndDescription unitClassTooltipTarget = new TitleAndDescription();
        [NonSerialized] private TitleAndDescription unitSpecialtyTooltipTarget = new TitleAndDescription();
        /// <summary>
        /// Refresh compares against this name to skip rebinding the same definition. It is empty
        /// after Unbind.
        /// </summary>
        private StaticString unitDefinitionName = StaticString.Empty;
        // PUBLIC METHODS ---------------------------------------------------------
        public void PostLoad()
        {
            unitClassTooltip.Bind(TooltipUtils.TitleAndDescription, unitClassTooltipTarget);
            unitSpecialtyTooltip.Bind(TooltipUtils.TitleAndDescription, unitSpecialtyTooltipTarget);
        }
        public void PreUnload()
        {
            unitClassTooltip.Unbind(true);
            unitSpecialtyTooltip.Unbind(true);
        }
        public void Bind(StaticString unitDefinitionName)
        {
            // The name is stored before the lookup. When the definition is missing, a later
            // Refresh with the same name returns early without trying again, and the labels keep
            // their previous content.
            this.unitDefinitionName = unitDefinitionName;

            UnitDefinition unitDefinition = Utils.GameUtils.MilitaryForce.GetUnitDefinition(this.unitDefinitionName);
            if (unitDefinition == null)
            {
                Diagnostics.LogError("Missing UnitDefinition for: '" + unitDefinitionName.ToString() + "'");
                return;
            }

            // The mapper's title is used as it is for both the class label and the tooltip title.
            // A missing mapper puts error text in its place.
            UIMapper classUIMapper = Utils.DataUtils.GetUIMapper(unitDefinition.UnitClassName);
            // Nom de classe
            string className = classUIMapper?.Title ?? Utils.TextUtils.ErrorText("Missing UIMapper");
            string classDescription = Utils.TextUtils.Localize(classUIMapper?.Description) ?? Utils.TextUtils.ErrorText("Missing UIMapper for UnitClass: '" + unitDefinition.UnitClassName.ToString() + "'");
            unitClassLabel.Text = className;
            unitClassIcon.Texture = classUIMapper?.GetImage(DataUtils.ImageSize.Small) ?? UITexture.White;
            unitClassTooltipTarget.Title = className;
            unitClassTooltipTarget.Description = classDescription;
            // Spécialité
            bool isSpecialtyValid = !StaticString.IsNullOrEmpty(unitDefinition.UnitSpecialty.ElementName);
            // The specialty label is hidden when the definition has no specialty element name. The
            // label and tooltip text are also emptied so that a previous unit's specialty does not
            // remain.
            this.unitSpecialtyLabel.UITransform.VisibleSelf = isSpecialtyValid;
            if (isSpecialtyValid)
            {
                UIMapper specialtyUIMapper = Utils.DataUtils.GetUIMapper(unitDefinition.UnitSpecialty.ElementName);
                string specialtyName = specialtyUIMapper?.Title ?? Utils.TextUtils.ErrorText("Missing UIMapper");
                string specialtyDescription = specialtyUIMapper?.Description ?? Utils.TextUtils.ErrorText("Missing UIMapper for UnitSpecialty: '" + unitDefinition.UnitSpecialty.ElementName.ToString() + "'");
                this.unitSpecialtyLabel.Text = specialtyName;
                this.unitSpecialtyTooltipTarget.Title = specialtyName;
                this.unitSpecialtyTooltipTarget.Description = specialtyDescription;
            }
            else
            {
                this.unitSpecialtyLabel.Text = string.Empty;
                this.unitSpecialtyTooltipTarget.Title = string.Empty;
                this.unitSpecialtyTooltipTarget.Description = string.Empty;
            }
        }
        public void Unbind()
        {
            // Only the stored name and the tooltip contents are cleared here. The labels and icon
            // keep their text until the next Bind replaces it.
            unitDefinitionName = StaticString.Empty;
            unitClassTooltipTarget.Clear();
            unitSpecialtyTooltipTarget.Clear();
        }
        public void Refresh(StaticString unitDefinitionName)
        {
            // Example: a second call with the same name does nothing. A different name clears both
            // tooltip targets and binds again.
            if (this.unitDefinitionName == unitDefinitionName)
            {
                return;
            }
            Unbind();
            Bind(unitDefinitionName);
        }
    }
}

/*
 * Base class for action items that show one AffinityActionType. Bind looks up the enum's UI mapper
 * and hands it to the inherited ActionItem binding. It then fills the optional label and picto and
 * retags the loaded stamp with the action's tutorial string. BindTooltip adds a tooltip-sized
 * image to TooltipTarget, which is also what BaseTooltipTarget returns. Unbind clears the tags,
 * tooltip, label and picto before calling the base unbind, and clears the stored mapper last.
 * SetInteractive acts on a transform that the subclass supplies.
 */
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;
using System;
using Cyrotor.Mercury.Presentation;

namespace Cyrotor.Mercury.UI
{
    public abstract class AffinityActionItem : ActionItem
    {
        /// <summary>
        /// One tooltip object is reused for every bind; Unbind clears it instead of replacing it.
        /// </summary>
        [NonSerialized] public readonly AffinityActionTooltipTarget TooltipTarget = new AffinityActionTooltipTarget();

        [field: SerializeField]
        [field: Tooltip("Optional")]
        private UILabel label;
        [field: SerializeField]
        [field: Tooltip("Optional")]
        private UIImage picto;

        protected abstract Cyrotor.UI.UITransform InteractableTransform { get; }
        public UIMapper UIMapper => uiMapper;
        protected override TitleAndDescription BaseTooltipTarget => TooltipTarget;

        private Cyrotor.UI.UIMapper uiMapper;

        public void Bind(AffinityActionType affinityActionType, Cyrotor.UI.Tooltips.UITooltipClassDefinition tooltipClass, ActionItemTooltipAutoFill tooltipAutofillProfile = ActionItemTooltipAutoFill.All)
        {
            // The mapper can be null. In that case the label falls back to error text and the
            // picto to UITexture.None, while the null mapper is still passed to the base binding.
            uiMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(affinityActionType);
            Bind(affinityActionType.ToString(), uiMapper, tooltipClass, tooltipAutofillProfile);

            if (label != null)
            {
                label.Text = uiMapper?.Title ?? Utils.TextUtils.ErrorText(affinityActionType.ToString());
            }

            if (picto != null)
            {
                picto.Texture = uiMapper?.GetImage(DataUtils.ImageSize.Picto) ?? UITexture.None;
            }

            if (Stamp.IsLoaded)
            {
                Stamp.ClearTags();
                Stamp.AddTag(TutorialHelper.GetAffinityActionStaticString(affinityActionType));
            }
        }

        /// <summary>
        /// Same as the full Bind, using TooltipUtils.ActionControlsWithCosts as the tooltip class.
        /// </summary>
        public void Bind(AffinityActionType affinityActionType, ActionItemTooltipAutoFill tooltipAutofillProfile = ActionItemTooltipAutoFill.All)
        {
            Bind(affinityActionType, TooltipUtils.ActionControlsWithCosts, tooltipAutofillProfile);
        }

        public override void Unbind()
        {
            if (Stamp.IsLoaded)
            {
                Stamp.ClearTags();
            }

            TooltipTarget.Clear();

            if (label != null)
            {
                label.Text = string.Empty;
            }

            if (picto != null)
            {
                picto.Texture = UITexture.None;
            }

            base.Unbind();

            uiMapper = null;
        }

        public void SetInteractive(bool value)
        {
            // The end-turn lock overrides the request. For example, SetInteractive(true) while the
            // UI is locked by end turn still sets InteractiveSelf to false, and false is never
            // turned into true.
            value &= !Cyrotor.Mercury.Presentation.Presentation.PresentationUIController.IsUILockedByEndTurn;

            InteractableTransform.InteractiveSelf = value;
        }

        protected override void BindTooltip(string name, Cyrotor.UI.UIMapper uiMapper, ActionItemTooltipAutoFill autoFillProfile)
        {
            base.BindTooltip(name, uiMapper, autoFillProfile);

            TooltipTarget.Image = uiMapper?.GetImage(DataUtils.ImageSize.Tooltip) ?? UITexture.None;
        }
    }
}

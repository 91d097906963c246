/*
 * Shows one legacy trait slot for an era: a Roman-numeral era label, the trait picto and a
 * tooltip, styled through additional style tags. SetEra stores first/last flags that every bind
 * then folds into the tags, so it has to be called before binding. A slot can be bound to a trait,
 * as future, or as invalid, and a null trait is also styled as invalid. Unbind clears the tags and
 * drops the held simulation effects.
 */
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    public class EmpireScreen_LegacyTraitItem : UIComponent
    {
        [SerializeField] private UIImage picto;
        [SerializeField] private UILabel eraLabel;
        [SerializeField] private UITooltip tooltip;
        [SerializeField] private StyleAdditionalTagListeners styleTagsListeners;

        private TooltipTarget tooltipTarget = new TooltipTarget();
        private bool isFirst;
        private bool isLast;

        public void SetEra(int eraIndex, bool isFirst, bool isLast)
        {
            eraLabel.Text = FormatUtils.ToRoman(eraIndex);
            this.isFirst = isFirst;
            this.isLast = isLast;
        }

        public void Bind(FactionTrait factionTrait)
        {
            // A null trait gets the invalid style and only a fixed tooltip message.
            RefreshStyleTags(isFuture: false, isInvalid: factionTrait == null);
            if (factionTrait != null)
            {
                UIMapper uiMapper = DataUtils.GetUIMapper(factionTrait.Name);
                // With no UI mapper the picto is empty, the title falls back to the trait name,
                // and the description shows an error text.
                picto.Texture = uiMapper?.GetImage(DataUtils.ImageSize.Picto) ?? UITexture.None;
                tooltipTarget.Title = uiMapper?.Title ?? factionTrait.Name.ToString();
                tooltipTarget.Description = uiMapper?.Description ?? TextUtils.ErrorText("Missing UIMapper");
                tooltipTarget.SimulationEventEffects = factionTrait.SimulationEventEffects;
                tooltipTarget.DebugInfo = factionTrait.Name.ToString();
                tooltip.Bind(TooltipUtils.FactionTrait, tooltipTarget);
            }
            else
            {
                tooltip.Message = "%EmpireScreenLegacyTraitNoTraitDescription";
            }
        }

        public void BindAsFuture()
        {
            RefreshStyleTags(isFuture: true, isInvalid: false);
            tooltip.Bind(TooltipUtils.Simple, null);
            tooltip.Message = "%EmpireScreenLegacyTraitFutureDescription";
        }

        public void BindAsInvalid()
        {
            RefreshStyleTags(isFuture: false, isInvalid: true);
            tooltip.Bind(TooltipUtils.Simple, null);
            tooltip.Message = "%EmpireScreenLegacyTraitInvalidDescription";
        }

        public void Unbind()
        {
            styleTagsListeners.ClearTags(apply: true);
            tooltip.Unbind(true);
            // Drops the reference to the trait's effects so the reused target does not keep them.
            tooltipTarget.SimulationEventEffects = null;
        }

        protected override void Load()
        {
            base.Load();
            styleTagsListeners.Reload();
        }

        protected override void Unload()
        {
            styleTagsListeners.Unload();
            base.Unload();
        }

        /// <summary>
        /// The tags are rebuilt without applying any of them, then applied once and instantly, so
        /// the item changes style in a single step.
        /// </summary>
        private void RefreshStyleTags(bool isFuture, bool isInvalid)
        {
            styleTagsListeners.ClearTags(apply: false);
            if (isFirst)
            {
                styleTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.First, apply: false);
            }
            if (isLast)
            {
                styleTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.Last, apply: false);
            }
            if (isFuture)
            {
                styleTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.Future, apply: false);
            }
            if (isInvalid)
            {
                styleTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.Invalid, apply: false);
            }
            styleTagsListeners.ApplyTags(instant: true);
        }

        /// <summary>
        /// The tooltip target also exposes the trait's simulation effects through an explicit
        /// interface member, backed by a public field that Bind and Unbind set.
        /// </summary>
        private class TooltipTarget : TitleAndDescription, ISimulationEventEffectsProvider
        {
            public SimulationEventEffect[] SimulationEventEffects;
            SimulationEventEffect[] ISimulationEventEffectsProvider.SimulationEventEffects => SimulationEventEffects;
        }
    }
}

/*
 * Shows one constructible effect of a narrative choice: a portrait with a tooltip when the named
 * constructible exists, the effect text, and a style tag marking it prohibited or destroyed. The
 * parent item fills it through Refresh and resets it through Clear when it hides the item in its
 * pool.
 */
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    public class NarrativeChoiceItem_ConstructibleItem : UIComponent
    {
        #region Fields

        [SerializeField] private ConstructibleItemPortrait portrait = null;
        [SerializeField] private UITooltip portraitTooltip = null;
        [SerializeField] private UILabel text = null;
        [SerializeField] private StyleAdditionalTagListeners styleTagListeners;

        private static readonly StaticString DestroyedTag = new StaticString("Destroyed");
        private static readonly StaticString ProhibitedTag = new StaticString("Prohibited");
        private ConstructibleItemTooltipTarget portraitTooltipTarget = new ConstructibleItemTooltipTarget();

        #endregion

        #region Methods

        /// <summary>
        /// If no definition matches the effect's entity name, the portrait is hidden and its
        /// tooltip left unbound, but the text and tags are still refreshed.
        /// </summary>
        public void Refresh(ref SimulationEventEffectInfo info)
        {
            ConstructibleDefinition constructibleDefinition = Utils.GameUtils.GetConstructibleDefinition(info.EntityName);
            this.portrait.UITransform.VisibleSelf = constructibleDefinition != null;

            if (constructibleDefinition != null)
            {
                this.portrait.Refresh(constructibleDefinition);
                this.portrait.ConstructibleTexture = Utils.DataUtils.GetImage(constructibleDefinition.Name, Helpers.DataUtils.ImageSize.Small);

                this.portraitTooltipTarget.Refresh(constructibleDefinition);
                this.portraitTooltip.Bind(TooltipUtils.Constructible, this.portraitTooltipTarget);
            }

            this.text.Text = info.Localization;

            this.RefreshTags(ref info);
        }

        /// <summary>
        /// Unbinds the tooltip and clears its target. The portrait and text keep their last values
        /// until the next Refresh.
        /// </summary>
        public void Clear()
        {
            this.portraitTooltip.Unbind();
            this.portraitTooltipTarget.Clear();
        }

        protected override void Load()
        {
            base.Load();

            // The listeners reload after the base load and unload before the base unload.
            this.styleTagListeners.Reload();
        }

        protected override void Unload()
        {
            this.styleTagListeners.Unload();

            base.Unload();
        }

        /// <summary>
        /// Tags are cleared first so a reused item keeps no tag from an earlier effect. Any other
        /// effect type ends with no tag applied.
        /// </summary>
        private void RefreshTags(ref SimulationEventEffectInfo info)
        {
            this.styleTagListeners.ClearTags();
            if (info.SimulationEventEffectDefinitionType == typeof(SimulationEventEffect_ProhibitConstructibles))
            {
                this.styleTagListeners.AddTag(ProhibitedTag);
            }
            else if (info.SimulationEventEffectDefinitionType == typeof(SimulationEventEffect_RemoveSettlementImprovement))
            {
                this.styleTagListeners.AddTag(DestroyedTag);
            }

            this.styleTagListeners.ApplyTags();
        }

        #endregion
    }
}

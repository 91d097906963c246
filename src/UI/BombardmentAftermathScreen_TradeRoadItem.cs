/*
 * Draws one row of an aftermath breakdown for a single resource type, showing its icon, a loss
 * count and a tooltip. Bind resolves the resource's UI mapper for the current empire and fills a
 * tooltip target that is reused across binds; Unbind clears that target. UpdateVisibility hides
 * the row when there are no losses, and Refresh writes the count. Style tag listeners mark the row
 * as strategic or luxury from the bound resource definition.
 */
using Cyrotor;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using System;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using Presentation = Cyrotor.Mercury.Presentation.Presentation;
	using static Cyrotor.Mercury.UI.Utils;
    public class BombardmentAftermathScreen_TradeRoadItem : AbstractAftermathBreakdownItem
    {
        #region Inspector

        [SerializeField] private UIImage icon = null;
        [SerializeField] private UILabel numberOfLossesLabel = null;
        [SerializeField] private UITooltip tooltip = null;

        #endregion

        #region Fields

        /// <summary>
        /// One tooltip data object per row, reused across binds and not serialized by Unity.
        /// </summary>
        [NonSerialized] private TradeRoadTooltipTarget tooltipTarget = new TradeRoadTooltipTarget();
        /// <summary>
        /// Set by Bind. IsBoundTo reads its name, so it needs a prior Bind.
        /// </summary>
        private UIMapper resourceMapper = null;

        [SerializeField] private StyleAdditionalTagListeners styleTagListeners;

        #endregion

        #region Methods

        public override bool IsBoundTo(StaticString name)
            => resourceMapper.Name == name;

        /// <summary>
        /// The tooltip uses the full resource template only once the current empire has discovered
        /// the resource; otherwise it uses title and description only. The resource definition is
        /// looked up by the enum's integer value. The style is refreshed last because
        /// RefreshStyleTag reads ResourceDefinition.
        /// </summary>
        public void Bind(ResourceType resourceType)
        {
            ref EmpireInfo localEmpireInfo = ref GameUtils.GetCurrentEmpireInfo();
            this.resourceMapper = GameUtils.Resources.GetUIMapper(resourceType, ref localEmpireInfo);

            this.icon.Texture = resourceMapper.GetImage(DataUtils.ImageSize.Picto);

            this.tooltipTarget.Title = resourceMapper.Title;
            this.tooltipTarget.Description = resourceMapper.Description;
            this.tooltipTarget.Image = resourceMapper.GetImage(DataUtils.ImageSize.Tooltip);
            this.tooltipTarget.ResourceDefinition = Presentation.PresentationUIController.ResourcesDefinition[(int)resourceType];
            this.tooltipTarget.DebugInfo = this.tooltipTarget.ResourceDefinition.Name.ToString();

            ref ResourceInfo resourceInfo = ref localEmpireInfo.ResourceInfo[(int)resourceType];
            this.tooltip.Bind(resourceInfo.IsDiscovered ? TooltipUtils.Resource : TooltipUtils.TitleAndDescription, this.tooltipTarget, this);

            RefreshStyleTag(instant: false);
        }

        /// <summary>
        /// Clears tooltip data only; the mapper and icon keep their last values until the next
        /// Bind.
        /// </summary>
        public override void Unbind()
        {
            tooltip.Unbind(conditionally: false);
            tooltipTarget.Clear();
        }

        /// <summary>
        /// Zero or negative losses hide the row; the returned flag matches the new visibility.
        /// </summary>
        public bool UpdateVisibility(int numberOfLosses)
        {
            bool shouldShowLosses = numberOfLosses > 0;
            this.UITransform.VisibleSelf = shouldShowLosses;

            return shouldShowLosses;
        }

        public void Refresh(int numberOfLosses)
        {
            this.numberOfLossesLabel.Text = numberOfLosses.ToString();
        }

        /// <summary>
        /// Tooltip data carrying the resource image and definition besides title and description.
        /// Clear resets both.
        /// </summary>
        public class TradeRoadTooltipTarget : TitleAndDescription, IImageProvider, IResourceDefinitionProvider
        {
            public UITexture Image { get; set; }
            public ResourceDefinition ResourceDefinition { get; set; }

            public override void Clear()
            {
                base.Clear();

                this.Image = UITexture.None;
                this.ResourceDefinition = null;
            }
        }

        #endregion

        #region Internals

        protected override void Load()
        {
            base.Load();
            styleTagListeners.Reload();
        }

        protected override void Unload()
        {
            styleTagListeners.Unload();
            base.Unload();
        }

        /// <summary>
        /// Editor validation reloads listeners only after Load, since they are not set up before
        /// it.
        /// </summary>
        protected override void OnValidate()
        {
            base.OnValidate();

            if (!Loaded)
                return;

            styleTagListeners.Reload();
        }

        /// <summary>
        /// Any definition that is not strategic, null included, gets the Luxury tag. Tags are
        /// cleared and added without applying, then applied once.
        /// </summary>
        private void RefreshStyleTag(bool instant = false)
        {
            var isStrategic = tooltipTarget.ResourceDefinition is StrategicResourceDefinition;
            styleTagListeners.ClearTags(apply: false, instant: false);

            styleTagListeners.AddTag(isStrategic ? StyleAdditionalTagsIdentifiers.Strategic : StyleAdditionalTagsIdentifiers.Luxury, apply: false, instant: false);

            styleTagListeners.ApplyTags(instant: instant);
        }

        #endregion
    }
}

/*
 * Shows one past construction, given as LastConstructionInfo, as a portrait, a repeatable marker
 * and a constructible tooltip. Bind looks up the definition and UI mapper from the given name,
 * falling back to a white texture, and records that name for IsBoundTo; Unbind clears the name and
 * the tooltip target. Load binds the tooltip to its target and Unload releases it.
 */
using System;
using Cyrotor;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    public class SettlementScreen_LastConstructionItem : UIComponent
    {
		[SerializeField]
		private ConstructibleItemPortrait constructiblePortrait;
		[SerializeField]
		private UITransform repeatableProject;
		[SerializeField]
		private UITooltip constructionTooltip;

		/// <summary>
		/// Stores the name passed to Bind even when its definition lookup fails, so IsBoundTo still
		/// matches it; Empty means unbound.
		/// </summary>
		private StaticString lastConstructibleName = StaticString.Empty;
        /// <summary>
        /// Created per instance and kept out of Unity serialization; Load hands it to the tooltip
        /// as both target and data.
        /// </summary>
        [NonSerialized]
        private ConstructibleItemTooltipTarget constructionTooltipTarget = new ConstructibleItemTooltipTarget();

		public bool IsBoundTo(in StaticString constructionDefinitionName)
		{
			return this.lastConstructibleName == constructionDefinitionName;
		}

		public void Bind(ref LastConstructionInfo lastConstructionInfo)
		{
			var constructibleDefinition = Utils.GameUtils.GetConstructibleDefinition(lastConstructionInfo.ConstructionDefinitionName);
			ConstructibleUIMapper uimapper = Utils.DataUtils.GetUIMapper<ConstructibleUIMapper>(lastConstructionInfo.ConstructionDefinitionName);
			this.constructiblePortrait.Refresh(constructibleDefinition);
			this.constructiblePortrait.ConstructibleTexture = ((UIMapper)uimapper)?.GetImage(DataUtils.ImageSize.Small) ?? UITexture.White;
			this.repeatableProject.UITransform.VisibleSelf = constructibleDefinition is RepeatableDefinition;
			this.constructionTooltipTarget.Refresh(constructibleDefinition);
			// Recorded after the visuals and tooltip, which use only the looked-up definition and
			// mapper.
			this.lastConstructibleName = lastConstructionInfo.ConstructionDefinitionName;
		}

        public void Unbind()
        {
			this.lastConstructibleName = StaticString.Empty;
			this.constructionTooltipTarget.Clear();
        }

        protected override void Load()
        {
            base.Load();
			this.constructionTooltip.Bind(TooltipUtils.Constructible, this.constructionTooltipTarget, this.constructionTooltipTarget);
        }

        protected override void Unload()
        {
			this.constructionTooltip.Unbind(true);
			base.Unload();
        }
	}
}

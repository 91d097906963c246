/*
 * Shows one status category as an icon on a unit pin, with a tooltip for that category. Each item
 * is tied to a unit and category pair, so the owning statuses pin can keep it across refreshes.
 * Bind sets the icon and the tooltip, Refresh only updates the tooltip, and Unbind clears the pair
 * before the item is pooled.
 */
using Cyrotor;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using System;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class BattleUnitPin_PustuleStatusItem : UIShowable
	{
		/// <summary>
		/// Both the unit and the category name must match. The statuses pin relies on this to find
		/// an item it can keep rather than rebuild.
		/// </summary>
		public bool IsBoundTo(SimulationEntityGUID entityGUID, StaticString statusCategoryName)
		{
			return this.entityGUID == entityGUID && this.currentStatusCategoryName == statusCategoryName;
		}

		public void PostLoad()
		{
			this.tooltip.Bind(TooltipUtils.StatusCategory, this.tooltipTarget, this.tooltipTarget);
		}

		public void PreUnload()
		{
			this.tooltip.Unbind(true);
		}

		public void Bind(SimulationEntityGUID entityGUID, ref EntityStatusSummary.StatusCategoryInfo statusCategoryInfo)
		{
			this.entityGUID = entityGUID;
			this.currentStatusCategoryName = statusCategoryInfo.CategoryName;
			// A category without a UI mapper gets an empty texture instead of an icon.
			UIMapper uimapper = Utils.DataUtils.GetUIMapper(this.currentStatusCategoryName);
			if (uimapper != null)
			{
				this.picto.Texture = uimapper.GetImage(Cyrotor.Mercury.UI.Helpers.DataUtils.ImageSize.Picto);
			}
			else
			{
				this.picto.Texture = UITexture.None;
			}
			// Binding also fills the tooltip, so a freshly bound item is complete before its first
			// Refresh.
			this.tooltipTarget.Refresh(ref statusCategoryInfo, this.entityGUID);
		}

		public void Unbind()
		{
			this.tooltipTarget.Clear();
			this.entityGUID = SimulationEntityGUID.Zero;
			this.currentStatusCategoryName = StaticString.Empty;
		}

		public void Refresh(ref EntityStatusSummary.StatusCategoryInfo statusCategoryInfo)
		{
			this.tooltipTarget.Refresh(ref statusCategoryInfo, this.entityGUID);
		}

		[SerializeField]
		private UIAbstractImage picto;

		[SerializeField]
		private UITooltip tooltip;

		private SimulationEntityGUID entityGUID = SimulationEntityGUID.Zero;

		private StaticString currentStatusCategoryName = StaticString.Empty;

		[NonSerialized]
		private StatusCategoryTooltipTarget tooltipTarget = new StatusCategoryTooltipTarget();
	}
}

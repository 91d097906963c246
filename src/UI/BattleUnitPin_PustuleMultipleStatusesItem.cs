/*
 * Shows one overflow marker on a unit pin for the status categories that do not get their own
 * icon. Its label counts those categories and its tooltip lists them. The owning statuses pin
 * binds it to a unit, refreshes it with the overflow list and unbinds it before it goes back to
 * the pool.
 */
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
	using static Cyrotor.Mercury.UI.Utils;
	public class BattleUnitPin_PustuleMultipleStatusesItem : UIShowable
	{
		public bool IsBoundTo(SimulationEntityGUID entityGUID)
		{
			return this.entityGUID == entityGUID;
		}

		public void PostLoad()
		{
			this.tooltip.Bind(TooltipUtils.StatusCategory, this.tooltipTarget, this.tooltipTarget);
		}

		public void PreUnload()
		{
			this.tooltip.Unbind(true);
		}

		public void Bind(SimulationEntityGUID entityGUID, ListOfStruct<EntityStatusSummary.StatusCategoryInfo> statusCategoryInfos)
		{
			this.entityGUID = entityGUID;
		}

		public void Unbind()
		{
			this.tooltipTarget.Clear();
			this.entityGUID = SimulationEntityGUID.Zero;
		}

		public void Refresh(ListOfStruct<EntityStatusSummary.StatusCategoryInfo> statusCategoryInfos)
		{
			// The label shows how many categories are grouped. With three slots and five visible
			// categories it reads 3, for the categories at indices 2 to 4.
			this.label.Text = FormatUtils.FormatAmount(statusCategoryInfos.Length, true);
			this.tooltipTarget.Refresh(statusCategoryInfos, this.entityGUID);
		}

		[SerializeField]
		private UILabel label;

		[SerializeField]
		private UITooltip tooltip;

		private SimulationEntityGUID entityGUID = SimulationEntityGUID.Zero;

		[NonSerialized]
		private StatusCategoryTooltipTarget tooltipTarget = new StatusCategoryTooltipTarget();
	}
}

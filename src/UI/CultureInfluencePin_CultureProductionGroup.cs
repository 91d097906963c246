/*
 * Group that shows the culture production of the territory selected by the society cursor: the
 * owner's icon and colour, the owner's culture strength as an integer, and a tooltip. Refresh
 * reads the cursor snapshot on every call and hides the group when no territory is selected or the
 * territory has no owner. Load sets the tooltip title once and binds the tooltip to a reused
 * target object, which Refresh then updates in place. Unload unbinds the tooltip and resets the
 * target.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class CultureInfluencePin_CultureProductionGroup : UIComponent
	{
		[SerializeField]
		private UIImage picto;

		[SerializeField]
		private UILabel label;

		[SerializeField]
		private UITooltip tooltip;

		/// <summary>
		/// One target is reused across refreshes; the tooltip is bound to it once in Load, so
		/// Refresh only changes its fields.
		/// </summary>
		private CultureInfluencePin_CultureProductionGroup.TooltipTarget tooltipTarget = new CultureInfluencePin_CultureProductionGroup.TooltipTarget();

		public void Refresh()
		{
			int territoryIndex = Snapshots.SocietyCursorSnapshot.PresentationData.TerritoryIndex;
			// A negative territory index means nothing is selected, so the group hides instead of
			// indexing the per-territory array.
			if (territoryIndex < 0)
			{
				this.UITransform.VisibleSelf = false;
				return;
			}
			ref TerritoryBeliefInfo territoryBeliefInfo = ref Snapshots.SocietyCursorSnapshot.PresentationData.BeliefInfoPerTerritory.Data[territoryIndex];
			if (territoryBeliefInfo.OwnerBeliefIndex < 0)
			{
				this.UITransform.VisibleSelf = false;
				return;
			}
			this.picto.Texture = global::Cyrotor.Mercury.UI.Utils.GameUtils.GetEmpireIcon(territoryBeliefInfo.OwnerBeliefIndex, default(ArmyFlags), false);
			this.picto.Color = global::Cyrotor.Mercury.UI.Utils.GameUtils.GetEmpireColor(territoryBeliefInfo.OwnerBeliefIndex, EmpireColor.Secondary, false);
			// The amount comes from SelectedTerritoryOwnerCultureStrength in the snapshot, not
			// from the territory's belief info.
			this.label.Text = global::Cyrotor.Mercury.UI.Utils.FormatUtils.FormatAmount(Snapshots.SocietyCursorSnapshot.PresentationData.SelectedTerritoryOwnerCultureStrength, false, Rounding.Integer, false, 0, false);
			this.tooltipTarget.Description = global::Cyrotor.Mercury.UI.Utils.TextUtils.Localize("%CultureInfluencePinPanelCultureProductionDescription", global::Cyrotor.Mercury.UI.Utils.GameUtils.GetEmpireName(territoryBeliefInfo.OwnerBeliefIndex, EmpireColor.Secondary, false, false), false);
			this.tooltipTarget.CultureIndex = territoryBeliefInfo.OwnerBeliefIndex;
			this.tooltipTarget.TerritoryIndex = Snapshots.SocietyCursorSnapshot.PresentationData.TerritoryIndex;
			this.UITransform.VisibleSelf = true;
		}

		protected override void Load()
		{
			base.Load();
			CultureInfluencePin_CultureProductionGroup.TooltipTarget tooltipTarget = this.tooltipTarget;
			// Falls back to the enum name when there is no UI mapper or no title for Culture.
			string title = global::Cyrotor.Mercury.UI.Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(UIResourceType.Culture)?.Title;
			if (title == null)
			{
				title = UIResourceType.Culture.ToString();
			}
			tooltipTarget.Title = title;
			this.tooltip.Bind(TooltipUtils.Influence, this.tooltipTarget, null);
		}

		protected override void Unload()
		{
			this.tooltip.Unbind(true);
			// The tooltip is unbound first, then the target's title, description and indexes are
			// reset before the next Load.
			this.tooltipTarget.Clear();
			base.Unload();
		}

		/// <summary>
		/// Tooltip data that, besides title and description, gives the Influence tooltip the
		/// culture and territory indexes; Clear sets both to -1.
		/// </summary>
		private class TooltipTarget : TitleAndDescription, ICultureIndexProvider, ITerritoryIndexProvider
		{
			public int CultureIndex;

			public int TerritoryIndex;

			int Cyrotor.Mercury.UI.Tooltips.ICultureIndexProvider.CultureIndex
			{
				get
				{
					return this.CultureIndex;
				}
			}

			int Cyrotor.Mercury.UI.Tooltips.ITerritoryIndexProvider.TerritoryIndex
			{
				get
				{
					return this.TerritoryIndex;
				}
			}

			public override void Clear()
			{
				base.Clear();
				this.CultureIndex = -1;
				this.TerritoryIndex = -1;
			}
		}
	}
}

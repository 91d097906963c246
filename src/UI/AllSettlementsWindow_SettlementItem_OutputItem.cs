/*
 * Shows one settlement output as a picto and a formatted net value, with a settlement-property
 * tooltip. Bind sets the look and tooltip properties from the workplace type's UI mapper and makes
 * the item visible. Each Refresh method feeds its matching net value and the settlement GUID into
 * the label and the tooltip target. Unbind hides the item and clears the tooltip.
 */
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	public class AllSettlementsWindow_SettlementItem_OutputItem : UIComponent
	{
		#region Fields
		[SerializeField]
		private UILabel value = null;
		[SerializeField]
		private UIImage picto = null;
		[SerializeField]
		private UITooltip tooltip = null;

		/// <summary>
		/// A single target that is changed in place and handed to tooltip.Bind as both of its last
		/// two arguments.
		/// </summary>
		private SettlementPropertyTooltipTarget tooltipTarget = new SettlementPropertyTooltipTarget();
		private string symbol = string.Empty;
		#endregion

		public SettlementPropertyTooltipTarget TooltipTarget { get { return this.tooltipTarget; } }

		/// <summary>
		/// Without a mapper, the picto gets no texture and white, and the tooltip shows error text.
		/// The property names come from the PopulationManagementPanel_OutputItem table, indexed by
		/// the enum's integer value.
		/// </summary>
		public void Bind(WorkplaceTypes workplaceType)
		{
			var enumUIMapper = DataUtils.EnumUIMappers.GetEnumUIMapper<WorkplaceTypeUIMapper>(workplaceType);
			if (enumUIMapper != null)
			{
				this.picto.Texture = enumUIMapper.GetImage(DataUtils.ImageSize.Picto);
				this.picto.Color = enumUIMapper.Color;
				this.symbol = enumUIMapper.Symbol;
				this.tooltipTarget.Title = enumUIMapper.Title;
				this.tooltipTarget.Description = enumUIMapper.OutputDescription;
			}
			else
			{
				this.picto.Texture = UITexture.None;
				this.picto.Color = Color.white;
				this.symbol = string.Empty;
				this.tooltipTarget.Title = TextUtils.ErrorText(workplaceType.ToString());
				this.tooltipTarget.Description = TextUtils.ErrorText($"Missing WorkplaceTypeUIMapper '{workplaceType}'");
			}

			var specifics = PopulationManagementPanel_OutputItem.SpecificsPerWorkplaceType[(int)workplaceType];
			this.tooltipTarget.PropertyName = specifics.PropertyName;
			this.tooltipTarget.SubPropertyName = specifics.SubPropertyName;

			this.tooltip.Bind(TooltipUtils.SettlementProperty, this.tooltipTarget, this.tooltipTarget);

			this.UITransform.VisibleSelf = true;
		}

		public void Unbind()
		{
			this.UITransform.VisibleSelf = false;
			this.tooltip.Unbind(true);
			this.tooltipTarget.Clear();
		}

		public void RefreshFood(ref AdvancedSettlementInfo settlementInfo)
		{
			RefreshValue(settlementInfo.GrowthNet, settlementInfo.SimulationEntityGUID);
		}

		public void RefreshIndustry(ref AdvancedSettlementInfo settlementInfo)
		{
			RefreshValue(settlementInfo.ProductionNet, settlementInfo.SimulationEntityGUID);
		}

		public void RefreshMoney(ref AdvancedSettlementInfo settlementInfo)
		{
			RefreshValue(settlementInfo.MoneyNet, settlementInfo.SimulationEntityGUID);
		}

		public void RefreshScience(ref AdvancedSettlementInfo settlementInfo)
		{
			RefreshValue(settlementInfo.ScienceNet, settlementInfo.SimulationEntityGUID);
		}

		/// <summary>
		/// The value is formatted once and used for both the label and the localized tooltip line.
		/// That line uses the symbol stored by Bind, so it stays empty if Bind has not run.
		/// </summary>
		private void RefreshValue(FixedPoint value, Simulation.SimulationEntityGUID settlementGuid)
		{
			string formattedValue = FormatUtils.FormatAmount(value, true, Rounding.Default, false, 0, false);
			this.value.Text = formattedValue;

			this.tooltipTarget.Value = TextUtils.Localize("%PopulationManagementPanelOutputValueDescription", formattedValue, this.symbol);
			this.tooltipTarget.SettlementGUID = settlementGuid;
		}
	}
}

/*
 * Displays one selectable transport option inside the trade road selection panel. Bind sets the
 * picture and tooltip title and description from the path type's UI mapper, using error text when
 * no mapper exists. Refresh shows the item only when a road path exists and fills its price and
 * failure text. The toggle's Switch event is passed on as SwitchOn with the bound path type, which
 * the panel uses to change its selection.
 */
using System;

using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;

using UnityEngine;



namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	public class DiplomaticTradePanel_TransportModeItem : UIComponent
	{
		public event Action<TradeRoadPathTypes> SwitchOn;

		public void Bind(TradeRoadPathTypes pathType)
		{
			this.tradeRoadPathTypes = pathType;
			UIMapper enumUIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(pathType);
			this.picto.Texture = ((enumUIMapper != null) ? enumUIMapper.GetImage(Helpers.DataUtils.ImageSize.Picto) : UITexture.None);
			TitleAndDescription titleTarget = this.tooltipTarget;
			string titleText;
			if (enumUIMapper == null)
			{
				titleText = null;
			}
			else
			{
				titleText = enumUIMapper.Title;
			}
			titleTarget.Title = (titleText ?? TextUtils.ErrorText(pathType.ToString(), false));
			TitleAndDescription descriptionTarget = this.tooltipTarget;
			string descriptionText;
			if (enumUIMapper == null)
			{
				descriptionText = null;
			}
			else
			{
				descriptionText = enumUIMapper.Description;
			}
			descriptionTarget.Description = (descriptionText ?? TextUtils.ErrorText("Missing UIMapper", false));
			this.tooltipTarget.DebugInfo = pathType.ToString();
			// The tooltip stays bound to tooltipTarget, so later changes such as Refresh setting
			// Failures reach it without binding again.
			this.tooltip.Bind(TooltipUtils.TitleAndDescription, this.tooltipTarget, null);
		}

		public void Unbind()
		{
			// MaximumValue marks the item as unbound, matching the field's initial value.
			this.tradeRoadPathTypes = TradeRoadPathTypes.MaximumValue;
			this.tooltipTarget.Clear();
		}

		public bool Refresh(ref AvailableTradeRoadPathInfo pathInfo)
		{
			// Only NoRoadPath hides the item; other failure flags leave it visible but not
			// interactive.
			bool hasPath = (pathInfo.FailureFlags & TradeFailureFlags.NoRoadPath) == TradeFailureFlags.None;
			base.UITransform.VisibleSelf = hasPath;
			if (hasPath)
			{
				base.UITransform.InteractiveSelf = pathInfo.FailureFlags == TradeFailureFlags.None;
				this.tooltipTarget.Failures = FailureUtils.GenerateFailures<TradeFailureFlags>(pathInfo.FailureFlags).AppendParam(TradeFailureFlags.PathCost, FormatUtils.FormatMoneyCost(pathInfo.PathCost, true)).Translate(false);
				this.price.Text = FormatUtils.FormatMoneyCost(pathInfo.PathCost, true, true, true, "");
			}
			return hasPath;
		}

		public void SetState(bool value)
		{
			this.toggle.State = value;
		}

		protected override void Load()
		{
			this.toggle.LoadIfNecessary();
			base.Load();
			this.toggle.Switch += new Action<IUIToggle, bool>(this.Toggle_Switch);
		}

		protected override void Unload()
		{
			this.toggle.Switch -= new Action<IUIToggle, bool>(this.Toggle_Switch);
			base.Unload();
		}

		private void Toggle_Switch(IUIToggle toggle, bool value)
		{
			// Raised for every switch, on or off, since the toggle value is not passed on; the
			// handler is copied to a local before the null check.
			Action<TradeRoadPathTypes> switchOn = this.SwitchOn;
			if (switchOn == null)
			{
				return;
			}
			switchOn(this.tradeRoadPathTypes);
		}

		[SerializeField]
		private UILabel price;

		[SerializeField]
		private UIImage picto;

		[SerializeField]
		private UIToggle toggle;

		[SerializeField]
		private UITooltip tooltip;

		private readonly TitleAndDescription tooltipTarget = new TitleAndDescription();

		private TradeRoadPathTypes tradeRoadPathTypes = TradeRoadPathTypes.MaximumValue;
	}
}

// Stand-in for the maker's UI tooltip manager: the current tooltip and its update event.
using System;

namespace Cyrotor.UI.Interactables
{
	public class UITooltipManager
	{
		private static UITooltipManager instance;

		private UIView tooltipView;

		public event EventHandler<UITooltipEventsArg> TooltipUpdate;

		public static UITooltipManager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new UITooltipManager();
				}

				return instance;
			}
		}

		public bool ShowTooltips { get; set; } = true;

		public UITooltip CurrentTooltip { get; private set; }

		public UIView TooltipView
		{
			get
			{
				if (this.tooltipView == null)
				{
					this.tooltipView = UIHierarchyManager.Instance.MainFullscreenView;
				}

				return this.tooltipView;
			}

			set
			{
				this.tooltipView = value;
			}
		}

		public UIView GetViewForGroupIndex(int groupIndex)
		{
			return this.TooltipView;
		}

		public void Hover(UITooltip tooltip)
		{
			this.CurrentTooltip = tooltip;
			tooltip?.OnHover(true);
			this.TooltipUpdate?.Invoke(this, new UITooltipEventsArg(tooltip, UITooltipEventsArg.Type.MouseHover));
		}

		public void Out(UITooltip tooltip)
		{
			if (this.CurrentTooltip == tooltip)
			{
				this.CurrentTooltip = null;
			}

			tooltip?.OnHover(false);
			this.TooltipUpdate?.Invoke(this, new UITooltipEventsArg(tooltip, UITooltipEventsArg.Type.MouseOut));
		}

		public void Force(UITooltip tooltip)
		{
			this.CurrentTooltip = tooltip;
			this.TooltipUpdate?.Invoke(this, new UITooltipEventsArg(tooltip, UITooltipEventsArg.Type.Forced));
		}
	}
}

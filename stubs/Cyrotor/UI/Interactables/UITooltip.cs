// Stand-in for the maker's UI tooltip: holds its class, target, message and anchor.
using System;
using Cyrotor.UI.Tooltips;

namespace Cyrotor.UI.Interactables
{
	public class UITooltip : UIInteractable
	{
		private UITooltipData data;

		public event Action<UITooltip, bool> Hover;

		public UITooltipClassDefinition TooltipClass { get; set; }

		public object Target
		{
			get
			{
				return this.data.Target;
			}
		}

		public object Context
		{
			get
			{
				return this.data.Context;
			}
		}

		public string Message
		{
			get
			{
				return this.data.Message;
			}

			set
			{
				this.data.Message = value;
			}
		}

		public UITooltipData Data
		{
			get
			{
				return this.data;
			}
		}

		public UITransform Anchor { get; set; }

		public UITooltipAnchorMode AnchorMode { get; set; }

		public bool IsBound
		{
			get
			{
				return this.data.Target != null;
			}
		}

		public int ContentVersion { get; private set; }

		public void Bind(object target, object context = null)
		{
			this.data.Target = target;
			this.data.Context = context;
			this.ContentVersion++;
		}

		public void Bind(UITooltipClassDefinition tooltipClass, object target, object context = null)
		{
			this.TooltipClass = tooltipClass;
			this.Bind(target, context);
		}

		public void Unbind(bool conditionally = true, bool fade = false, bool reload = false, bool destroy = false)
		{
			this.data.Target = null;
			this.data.Context = null;
			this.ContentVersion++;
		}

		public void OnContentChanged()
		{
			this.ContentVersion++;
		}

		public void OnHover(bool hovered)
		{
			this.Hover?.Invoke(this, hovered);
		}
	}

	public struct UITooltipData
	{
		public string Message;

		public object Target;

		public object Context;

		public UITooltipClassDefinition Class;
	}
}

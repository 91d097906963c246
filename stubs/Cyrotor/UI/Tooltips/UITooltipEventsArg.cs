// Stand-in for the maker's UI tooltip event arguments.
using System;

namespace Cyrotor.UI.Interactables
{
	public class UITooltipEventsArg : EventArgs
	{
		public UITooltipEventsArg(UITooltip tooltip, Type eventType)
		{
			this.Tooltip = tooltip;
			this.EventType = eventType;
		}

		public enum Type
		{
			MouseHover,
			MouseOut,
			Forced,
		}

		public UITooltip Tooltip { get; }

		public Type EventType { get; }
	}
}

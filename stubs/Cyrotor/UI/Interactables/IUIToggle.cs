// Stand-in for the maker's UI toggle interface.
using System;

namespace Cyrotor.UI.Interactables
{
	public interface IUIToggle : IUIControl
	{
		event Action<IUIToggle, bool> Switch;

		event Action<IUIToggle, bool> DoubleLeftClick;

		bool State { get; set; }

		bool ClickDoesntSwitchOff { get; set; }
	}
}

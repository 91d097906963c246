// Stand-in for the maker's UI button interface.
using System;

namespace Cyrotor.UI.Interactables
{
	public interface IUIButton : IUIControl
	{
		event Action<IUIButton> LeftClick;

		event Action<IUIButton> MiddleClick;

		event Action<IUIButton> RightClick;

		event Action<IUIButton> DoubleLeftClick;

		event Action<IUIButton> DoubleMiddleClick;

		event Action<IUIButton> DoubleRightClick;
	}
}

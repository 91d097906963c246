// Stand-in for the maker's UI toggle interface.
using System;
using UnityEngine;

namespace Cyrotor.UI.Interactables
{
	public interface IUIToggle : IUIControl
	{
		event Action<IUIToggle, bool> Switch;

		event Action<IUIToggle, bool> DoubleLeftClick;

		bool State { get; set; }

		UITexture Icon { get; set; }

		Color IconColor { get; set; }
	}
}

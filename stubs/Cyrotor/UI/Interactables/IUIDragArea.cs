// Stand-in for the maker's UI drag area interface.
using System;
using UnityEngine;

namespace Cyrotor.UI.Interactables
{
	public interface IUIDragArea : IUIControl
	{
		event Action<IUIDragArea, Vector2> DragStart;

		event Action<IUIDragArea, Vector2, Vector2> DragMove;

		event Action<IUIDragArea, Vector2> DragComplete;
	}
}

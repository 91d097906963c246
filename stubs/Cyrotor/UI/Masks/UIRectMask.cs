// Stand-in for the maker's UI rectangular mask component.
using UnityEngine;

namespace Cyrotor.UI.Masks
{
	public class UIRectMask : UIMask
	{
		public bool Contains(Vector2 globalPosition)
		{
			return this.UITransform.GlobalRect.Contains(globalPosition);
		}
	}
}

// Stand-in for the maker's text style and fullscreen view interface.
using UnityEngine;

namespace Cyrotor.UI.Text
{
	public enum TextStyle
	{
		None,
		Normal,
		Bold,
		Italic,
	}
}

namespace Cyrotor.UI
{
	public interface IUIFullscreenView
	{
		Vector2 StandardizedPositionToScreenPosition(Vector2 standardizedPosition);
	}
}

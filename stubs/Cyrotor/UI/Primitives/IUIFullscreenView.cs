// Stand-in for the maker's fullscreen view interface.
using UnityEngine;

namespace Cyrotor.UI
{
	public interface IUIFullscreenView
	{
		Vector2 StandardizedPositionToScreenPosition(Vector2 standardizedPosition);
	}
}

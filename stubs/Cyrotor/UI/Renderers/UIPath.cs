// Stand-in for the maker's UI path renderer: holds its control points, draws nothing.
using UnityEngine;

namespace Cyrotor.UI
{
	public class UIPath : UIComponent
	{
		public PathControlPoint[] ControlPoints { get; set; } = new PathControlPoint[0];
	}

	public struct PathControlPoint
	{
		public Vector2 Position;
	}
}

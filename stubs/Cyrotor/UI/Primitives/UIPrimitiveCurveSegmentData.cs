// Stand-in for the maker's UI curve segment primitive data.
using UnityEngine;

namespace Cyrotor.UI
{
	public struct UIPrimitiveCurveSegmentData
	{
		public int CurveId;

		public Vector2 PositionOnCurve;

		public Vector2 Start;

		public Vector2 Control0;

		public Vector2 Control1;

		public Vector2 End;
	}
}

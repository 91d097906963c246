// Stand-in for the maker's path curve: a line or a cubic bezier.
using UnityEngine;

namespace Cyrotor.UI
{
	public struct Curve
	{
		public CurveType Type;

		public Vector2 Start;

		public Vector2 Control0;

		public Vector2 Control1;

		public Vector2 End;

		public float StartAbscissa;

		public float EndAbscissa;

		public Curve(CurveType type, Vector2 start, Vector2 control0, Vector2 control1, Vector2 end, float startAbscissa, float endAbscissa)
		{
			this.Type = type;
			this.Start = start;
			this.Control0 = control0;
			this.Control1 = control1;
			this.End = end;
			this.StartAbscissa = startAbscissa;
			this.EndAbscissa = endAbscissa;
		}

		public float UpperBoundLength()
		{
			return Vector2.Distance(this.Start, this.Control0) + Vector2.Distance(this.Control0, this.Control1) + Vector2.Distance(this.Control1, this.End);
		}
	}
}

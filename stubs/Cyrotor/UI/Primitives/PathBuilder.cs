// Stand-in for the maker's path builder: records the line and bezier curves of a path.
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.UI
{
	public struct PathBuilder
	{
		private List<Curve> curves;

		private Vector2 current;

		private float length;

		public List<Curve> Curves
		{
			get
			{
				if (this.curves == null)
				{
					this.curves = new List<Curve>();
				}

				return this.curves;
			}
		}

		public void Clear()
		{
			this.curves?.Clear();
			this.current = Vector2.zero;
			this.length = 0f;
		}

		public void Start(Vector2 point)
		{
			this.current = point;
		}

		public void AbsoluteLineTo(Vector2 point)
		{
			float segmentLength = Vector2.Distance(this.current, point);
			this.Curves.Add(new Curve(CurveType.Line, this.current, this.current, point, point, this.length, this.length + segmentLength));
			this.length += segmentLength;
			this.current = point;
		}

		public void AbsoluteBezierTo(Vector2 control0, Vector2 control1, Vector2 point)
		{
			float segmentLength = Vector2.Distance(this.current, control0) + Vector2.Distance(control0, control1) + Vector2.Distance(control1, point);
			this.Curves.Add(new Curve(CurveType.Bezier, this.current, control0, control1, point, this.length, this.length + segmentLength));
			this.length += segmentLength;
			this.current = point;
		}

		public void End()
		{
		}
	}

	public enum CurveType
	{
		Line,
		Bezier,
	}
}

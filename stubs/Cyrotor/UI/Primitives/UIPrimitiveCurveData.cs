// Stand-in for the maker's UI curve primitive data: held, never drawn.
using UnityEngine;

namespace Cyrotor.UI
{
	public struct UIPrimitiveCurveData
	{
		public CurveType Type;

		public Vector2 Start;

		public Vector2 End;

		public Vector2 Control0;

		public Vector2 Control1;

		public Vector2 Abscissas;

		public Rect Position;

		public Color Color;

		public Vector4 Texcoords;

		public AffineTransform2d TexTransform;

		public int TransformId;

		public float StrokeWidth;

		public int MaterialPropertyOverridesId;

		public int GradientId;

		public uint Flags;

		public int SegmentsId;

		public int SegmentsCount;

		public float Thickness;
	}
}

// Stand-in for the maker's UI circle primitive data: held, never drawn.
using UnityEngine;

namespace Cyrotor.UI
{
	public struct UIPrimitiveCircleData
	{
		public Rect Position;

		public Color Color;

		public Rect Texcoords;

		public AffineTransform2d TexTransform;

		public int TransformId;

		public float StrokeWidth;

		public int MaterialPropertyOverridesId;

		public int GradientId;

		public uint Flags;

		public float StartAngle;

		public float EndAngle;
	}
}

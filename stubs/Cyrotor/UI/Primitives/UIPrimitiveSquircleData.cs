// Stand-in for the maker's UI squircle primitive data: held, never drawn.
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.UI
{
	public struct UIPrimitiveSquircleData
	{
		public Rect Position;

		public Color Color;

		public Rect Texcoords;

		public AffineTransform2d TexTransform;

		public int TransformId;

		public float StrokeWidth;

		public int MaterialPropertyOverridesId;

		public int GradientId;

		public Vector4 CornerRadiuses;
	}
}

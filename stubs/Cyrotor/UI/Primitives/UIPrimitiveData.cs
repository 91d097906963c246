// Stand-in for the maker's UI primitive enums and rect primitive data: held, never drawn.
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.UI
{
	public struct UIPrimitiveRectData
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

		public RectMargins TexSlicingUvs;

		public RectMargins TexSlicingSize;

		public void SetSlicingMode(UIImage.TextureSlicingModeEnum slicingMode)
		{
			this.Flags = (this.Flags & ~0xFu) | (uint)slicingMode;
		}
	}

	public enum UIPrimitiveType
	{
		Rect,
		Rectangle,
		Quad,
		Image,
		Squircle,
		Circle,
		Curve,
		Label,
		Text,
		Blur,
	}

	public enum UIBlendType
	{
		Default,
		Normal,
		Alpha,
		Additive,
		TransparentNoAlphaBlending,
	}

	public enum FillMode
	{
		Filled,
		Hollow,
	}
}

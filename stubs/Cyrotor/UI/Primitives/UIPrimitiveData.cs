// Stand-in for the maker's UI primitive data (rect, squircle, circle, curve): held, never drawn.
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

		public int Flags;

		public RectMargins TexSlicingUvs;

		public RectMargins TexSlicingSize;

		public float TopLeftRadius;

		public float TopRightRadius;

		public float BottomLeftRadius;

		public float BottomRightRadius;

		public UIImage.TextureSlicingModeEnum SlicingMode;

		public void SetSlicingMode(UIImage.TextureSlicingModeEnum slicingMode)
		{
			this.SlicingMode = slicingMode;
		}
	}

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

		public int Flags;

		public Vector4 CornerRadiuses;

		public RectMargins TexSlicingUvs;

		public RectMargins TexSlicingSize;

		public UIImage.TextureSlicingModeEnum SlicingMode;

		public void SetSlicingMode(UIImage.TextureSlicingModeEnum slicingMode)
		{
			this.SlicingMode = slicingMode;
		}
	}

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

		public int Flags;

		public float StartAngle;

		public float EndAngle;
	}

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

		public int Flags;

		public int SegmentsId;

		public int SegmentsCount;

		public float Thickness;
	}

	public struct UIPrimitiveCurveSegmentData
	{
		public int CurveId;

		public Vector2 PositionOnCurve;

		public Vector2 Start;

		public Vector2 Control0;

		public Vector2 Control1;

		public Vector2 End;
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

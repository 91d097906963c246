// Stand-in for the maker's UI primitive drawer: counts what is submitted, draws nothing.
using Cyrotor.UI.Text;
using UnityEngine;
using UnityEngine.Rendering;

namespace Cyrotor.UI
{
	public class UIPrimitiveDrawer
	{
		private int maskDepth;

		public UIPrimitiveDrawer(UIView view = null)
		{
			this.View = view;
		}

		public UIView View { get; private set; }

		public struct CurveAtomIds
		{
			public UIAtomId CurveId;

			public UIAtomId SegmentsId;

			public int SegmentCount;
		}

		public int PrimitivesCount { get; private set; }

		public int CurrentOffsetScreenStackSize { get; private set; }

		public void Rect(ref UIAtomId rectId)
		{
			this.PrimitivesCount++;
		}

		public void Rect(ref UIAtomId rectId, UITexture texture, StaticString materialId, UIBlendType blendType = UIBlendType.Default)
		{
			this.PrimitivesCount++;
		}

		public void Rect(ref UIAtomId rectId, UITexture texture, Material material, UIBlendType blendType = UIBlendType.Default)
		{
			this.PrimitivesCount++;
		}

		public void Rect(UIAtomId matrixId, Rect rect, StaticString materialId, UITexture texture, AffineTransform2d texTransform, Color color)
		{
			this.PrimitivesCount++;
		}

		public void Rect(ref UIAtomId matrixId, ref Rect rect, StaticString materialId, UITexture texture, ref AffineTransform2d texTransform, ref Color color, UIGradient gradient = null, UIBlendType blendType = UIBlendType.Default)
		{
			this.PrimitivesCount++;
		}

		public void Circle(ref UIAtomId circleId)
		{
			this.PrimitivesCount++;
		}

		public void Circle(ref UIAtomId circleId, UITexture texture, Material material)
		{
			this.PrimitivesCount++;
		}

		public void Circle(ref UIAtomId circleId, UITexture texture, StaticString materialId)
		{
			this.PrimitivesCount++;
		}

		public void Circle(UIAtomId matrixId, Rect rect, UITexture texture, Color color)
		{
			this.PrimitivesCount++;
		}

		public void Squircle(ref UIAtomId squircleId)
		{
			this.PrimitivesCount++;
		}

		public void Squircle(ref UIAtomId squircleId, UITexture texture, Material material)
		{
			this.PrimitivesCount++;
		}

		public void Squircle(UIAtomId matrixId, Rect rect, float cornerRadius, UITexture texture, Color color)
		{
			this.PrimitivesCount++;
		}

		public void Squircle(ref UIAtomId matrixId, ref Rect rect, float topLeftRadius, float topRightRadius, float bottomRightRadius, float bottomLeftRadius, FillMode fillMode, float borderThickness, UITexture borderTexture, ref Color color)
		{
			this.PrimitivesCount++;
		}

		public void Curve(ref CurveAtomIds curveAtomIds, UITexture texture, StaticString materialId)
		{
			this.PrimitivesCount++;
		}

		public void Curve(ref CurveAtomIds curveAtomIds, UITexture texture, Material material)
		{
			this.PrimitivesCount++;
		}

		public void Curve(ref UIAtomId curveId, UITexture texture, StaticString materialId)
		{
			this.PrimitivesCount++;
		}

		public void Curve(ref UIAtomId curveId, UITexture texture, Material material)
		{
			this.PrimitivesCount++;
		}

		public void Path(Matrix4x4 matrix, ref PathBuilder pathBuilder, float thickness, StaticString materialId, UITexture texture, Color color, UIGradient gradient = null, UIBlendType blendType = UIBlendType.Default)
		{
			this.PrimitivesCount += pathBuilder.Curves.Count;
		}

		public void Rect(ref UIAtomId matrixId, ref Rect rect, UITexture texture, ref AffineTransform2d texTransform, ref Color color)
		{
			this.PrimitivesCount++;
		}

		public void Rect(ref UIAtomId matrixId, ref Rect rect, UITexture texture, ref Color color)
		{
			this.PrimitivesCount++;
		}

		public void Label(StaticString materialId, ProcessedText processedText, UIBlendType blendType)
		{
			this.PrimitivesCount++;
		}

		public void Label(StaticString materialId, ProcessedText processedText)
		{
			this.PrimitivesCount++;
		}

		public void BeginMask(Matrix4x4 localToGlobalMatrix, Rect rect)
		{
			this.maskDepth++;
			this.CurrentOffsetScreenStackSize++;
		}

		public void EndMask()
		{
			if (this.maskDepth > 0)
			{
				this.maskDepth--;
				this.CurrentOffsetScreenStackSize--;
			}
		}

		public CommandBuffer BeginCommandSubmission()
		{
			return null;
		}

		public void EndCommandSubmission()
		{
		}

		public void UpdateUifxMask()
		{
		}
	}
}

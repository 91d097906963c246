// Stand-in for the engine's RectTransform.
namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		private Vector2 anchorMinValue = new Vector2(0.5f, 0.5f);
		private Vector2 anchorMaxValue = new Vector2(0.5f, 0.5f);
		private Vector2 sizeDeltaValue = new Vector2(100f, 100f);
		private Vector2 pivotValue = new Vector2(0.5f, 0.5f);

		private RectTransform()
		{
		}

		public enum Edge
		{
			Left = 0,
			Right = 1,
			Top = 2,
			Bottom = 3
		}

		public enum Axis
		{
			Horizontal = 0,
			Vertical = 1
		}

		internal override void CopyLocalFrom(Transform source)
		{
			base.CopyLocalFrom(source);
			if (source is RectTransform rect)
			{
				this.anchorMinValue = rect.anchorMinValue;
				this.anchorMaxValue = rect.anchorMaxValue;
				this.sizeDeltaValue = rect.sizeDeltaValue;
				this.pivotValue = rect.pivotValue;
			}
		}

		public Vector2 anchorMin
		{
			get => this.anchorMinValue;
			set => this.anchorMinValue = value;
		}

		public Vector2 anchorMax
		{
			get => this.anchorMaxValue;
			set => this.anchorMaxValue = value;
		}

		public Vector2 sizeDelta
		{
			get => this.sizeDeltaValue;
			set => this.sizeDeltaValue = value;
		}

		public Vector2 pivot
		{
			get => this.pivotValue;
			set => this.pivotValue = value;
		}

		public Vector2 anchoredPosition
		{
			get
			{
				Vector3 local = this.localPosition;
				return new Vector2(local.x, local.y) - this.AnchorReference();
			}
			set
			{
				Vector2 reference = this.AnchorReference();
				this.localPosition = new Vector3(value.x + reference.x, value.y + reference.y, this.localPosition.z);
			}
		}

		public Vector3 anchoredPosition3D
		{
			get
			{
				Vector2 anchored = this.anchoredPosition;
				return new Vector3(anchored.x, anchored.y, this.localPosition.z);
			}
			set
			{
				this.anchoredPosition = new Vector2(value.x, value.y);
				Vector3 local = this.localPosition;
				this.localPosition = new Vector3(local.x, local.y, value.z);
			}
		}

		public Vector2 offsetMin
		{
			get => this.anchoredPosition - Vector2.Scale(this.sizeDeltaValue, this.pivotValue);
			set
			{
				Vector2 offset = value - (this.anchoredPosition - Vector2.Scale(this.sizeDeltaValue, this.pivotValue));
				this.sizeDeltaValue -= offset;
				this.anchoredPosition += Vector2.Scale(offset, Vector2.one - this.pivotValue);
			}
		}

		public Vector2 offsetMax
		{
			get => this.anchoredPosition + Vector2.Scale(this.sizeDeltaValue, Vector2.one - this.pivotValue);
			set
			{
				Vector2 offset = value - (this.anchoredPosition + Vector2.Scale(this.sizeDeltaValue, Vector2.one - this.pivotValue));
				this.sizeDeltaValue += offset;
				this.anchoredPosition += Vector2.Scale(offset, this.pivotValue);
			}
		}

		public Rect rect
		{
			get
			{
				Vector2 size = this.sizeDeltaValue + Vector2.Scale(this.ParentSize(), this.anchorMaxValue - this.anchorMinValue);
				return new Rect(-this.pivotValue.x * size.x, -this.pivotValue.y * size.y, size.x, size.y);
			}
		}

		private Vector2 ParentSize()
		{
			if (this.parentTransform is RectTransform parentRect)
			{
				return parentRect.rect.size;
			}
			return new Vector2(Screen.width, Screen.height);
		}

		private Vector2 AnchorReference()
		{
			if (!(this.parentTransform is RectTransform parentRect))
			{
				return Vector2.zero;
			}
			Rect parentArea = parentRect.rect;
			Vector2 anchorCenter = Vector2.Lerp(this.anchorMinValue, this.anchorMaxValue, 0.5f);
			return new Vector2(parentArea.x + parentArea.width * anchorCenter.x, parentArea.y + parentArea.height * anchorCenter.y)
				+ Vector2.Scale(Vector2.Scale(this.anchorMaxValue - this.anchorMinValue, parentArea.size), this.pivotValue - new Vector2(0.5f, 0.5f));
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			int i = (int)axis;
			Vector2 delta = this.sizeDeltaValue;
			Vector2 parentSize = this.ParentSize();
			delta[i] = size - parentSize[i] * (this.anchorMaxValue[i] - this.anchorMinValue[i]);
			this.sizeDeltaValue = delta;
		}

		public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
		{
			int axis = (edge == Edge.Top || edge == Edge.Bottom) ? 1 : 0;
			bool end = edge == Edge.Top || edge == Edge.Right;
			float anchorValue = end ? 1f : 0f;
			Vector2 min = this.anchorMinValue;
			Vector2 max = this.anchorMaxValue;
			min[axis] = anchorValue;
			max[axis] = anchorValue;
			this.anchorMinValue = min;
			this.anchorMaxValue = max;
			Vector2 delta = this.sizeDeltaValue;
			delta[axis] = size;
			this.sizeDeltaValue = delta;
			Vector2 anchored = this.anchoredPosition;
			anchored[axis] = end ? -inset - size * (1f - this.pivotValue[axis]) : inset + size * this.pivotValue[axis];
			this.anchoredPosition = anchored;
		}

		public void GetLocalCorners(Vector3[] fourCornersArray)
		{
			// Returns silently for a null or short array, whereas Unity logs an error before
			// returning.
			if (fourCornersArray == null || fourCornersArray.Length < 4)
			{
				return;
			}
			Rect area = this.rect;
			fourCornersArray[0] = new Vector3(area.x, area.y, 0f);
			fourCornersArray[1] = new Vector3(area.x, area.yMax, 0f);
			fourCornersArray[2] = new Vector3(area.xMax, area.yMax, 0f);
			fourCornersArray[3] = new Vector3(area.xMax, area.y, 0f);
		}

		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			if (fourCornersArray == null || fourCornersArray.Length < 4)
			{
				return;
			}
			this.GetLocalCorners(fourCornersArray);
			Matrix4x4 matrix = this.localToWorldMatrix;
			for (int i = 0; i < 4; i++)
			{
				fourCornersArray[i] = matrix.MultiplyPoint(fourCornersArray[i]);
			}
		}

		/// <summary>
		/// Does nothing in this stub. Here rect, anchoredPosition and the offsets are recomputed
		/// from the stored fields on every read, so there is no cached layout to refresh.
		/// </summary>
		public void ForceUpdateRectTransforms()
		{
		}
	}
}

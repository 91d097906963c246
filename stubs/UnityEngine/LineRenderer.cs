// Stand-in for the engine's LineRenderer.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Only stores positions and settings; nothing is drawn, unlike Unity's LineRenderer.
	/// </summary>
	public sealed class LineRenderer : Renderer
	{
		private readonly List<Vector3> positions = new List<Vector3>();

		public int positionCount
		{
			get => this.positions.Count;
			set
			{
				while (this.positions.Count < value)
				{
					this.positions.Add(Vector3.zero);
				}
				if (this.positions.Count > value)
				{
					this.positions.RemoveRange(value, this.positions.Count - value);
				}
			}
		}

		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public float widthMultiplier { get; set; } = 1f;
		public AnimationCurve widthCurve { get; set; } = new AnimationCurve();
		public Color startColor { get; set; } = Color.white;
		public Color endColor { get; set; } = Color.white;
		public Gradient colorGradient { get; set; } = new Gradient();
		public bool useWorldSpace { get; set; } = true;
		public bool loop { get; set; }
		public int numCornerVertices { get; set; }
		public int numCapVertices { get; set; }
		public LineTextureMode textureMode { get; set; }
		public LineAlignment alignment { get; set; }

		public void SetPosition(int index, Vector3 position)
		{
			this.positions[index] = position;
		}

		public Vector3 GetPosition(int index)
		{
			return this.positions[index];
		}

		public void SetPositions(Vector3[] positions)
		{
			for (int i = 0; i < Math.Min(positions.Length, this.positions.Count); i++)
			{
				this.positions[i] = positions[i];
			}
		}

		public int GetPositions(Vector3[] positions)
		{
			int count = Math.Min(positions.Length, this.positions.Count);
			for (int i = 0; i < count; i++)
			{
				positions[i] = this.positions[i];
			}
			return count;
		}
	}

	public enum LineTextureMode
	{
		Stretch = 0,
		Tile = 1,
		DistributePerSegment = 2,
		RepeatPerSegment = 3
	}

	public enum LineAlignment
	{
		View = 0,
		TransformZ = 1
	}
}

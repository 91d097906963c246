// Stand-in for the engine's CanvasRenderer.
using System;

namespace UnityEngine
{
	public sealed class CanvasRenderer : Component
	{
		private Color colorValue = Color.white;

		public bool cull { get; set; }
		public int materialCount { get; set; }
		public bool hasMoved => false;
		public int absoluteDepth => 0;

		public void SetColor(Color color)
		{
			this.colorValue = color;
		}

		public Color GetColor()
		{
			return this.colorValue;
		}

		public void SetAlpha(float alpha)
		{
			this.colorValue.a = alpha;
		}

		public float GetAlpha()
		{
			return this.colorValue.a;
		}

		/// <summary>
		/// The material, texture and mesh setters and Clear do nothing here, whereas Unity's
		/// CanvasRenderer keeps these for drawing.
		/// </summary>
		public void SetMaterial(Material material, int index)
		{
		}

		public void SetTexture(Texture texture)
		{
		}

		public void SetMesh(Mesh mesh)
		{
		}

		public void Clear()
		{
		}
	}
}

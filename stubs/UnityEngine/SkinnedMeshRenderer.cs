// Stand-in for the engine's SkinnedMeshRenderer.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
		public Transform[] bones { get; set; } = new Transform[0];
		public Transform rootBone { get; set; }
		public bool updateWhenOffscreen { get; set; }
		public bool skinnedMotionVectors { get; set; }
		public SkinQuality quality { get; set; }
		public Bounds localBounds { get; set; }

		/// <summary>
		/// Always 0 here, even after SetBlendShapeWeight; Unity returns the weight last set.
		/// </summary>
		public float GetBlendShapeWeight(int index) => 0f;

		public void SetBlendShapeWeight(int index, float value)
		{
		}

		public void BakeMesh(Mesh mesh)
		{
		}
	}
}

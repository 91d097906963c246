// Stand-in for the engine's Renderer, MeshRenderer, SkinQuality and MotionVectorGenerationMode.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
	public class Renderer : Component
	{
		private Material[] sharedMaterialsValue = new Material[0];
		private MaterialPropertyBlock propertyBlock;

		public bool enabled { get; set; } = true;
		/// <summary>
		/// This is always false in this stub, whereas Unity reports whether any camera sees the
		/// renderer.
		/// </summary>
		public bool isVisible => false;
		public bool forceRenderingOff { get; set; }
		public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
		public bool receiveShadows { get; set; } = true;
		public int sortingOrder { get; set; }
		public int sortingLayerID { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public uint renderingLayerMask { get; set; } = 1u;
		public int rendererPriority { get; set; }
		public bool allowOcclusionWhenDynamic { get; set; } = true;
		public LightProbeUsage lightProbeUsage { get; set; }
		public ReflectionProbeUsage reflectionProbeUsage { get; set; }
		public MotionVectorGenerationMode motionVectorGenerationMode { get; set; }
		public Transform probeAnchor { get; set; }
		public int lightmapIndex { get; set; } = -1;
		public Vector4 lightmapScaleOffset { get; set; }
		public Matrix4x4 localToWorldMatrix => this.transform.localToWorldMatrix;
		public Matrix4x4 worldToLocalMatrix => this.transform.worldToLocalMatrix;

		public Bounds bounds
		{
			get => new Bounds(this.transform.position, Vector3.zero);
			set
			{
			}
		}

		public Material sharedMaterial
		{
			get => this.sharedMaterialsValue.Length > 0 ? this.sharedMaterialsValue[0] : null;
			set => this.sharedMaterialsValue = new[] { value };
		}

		public Material[] sharedMaterials
		{
			get => (Material[])this.sharedMaterialsValue.Clone();
			set => this.sharedMaterialsValue = value == null ? new Material[0] : (Material[])value.Clone();
		}

		/// <summary>
		/// Returns the shared material itself, while Unity clones it for this renderer the first
		/// time material is read.
		/// </summary>
		public Material material
		{
			get => this.sharedMaterial;
			set => this.sharedMaterial = value;
		}

		public Material[] materials
		{
			get => this.sharedMaterials;
			set => this.sharedMaterials = value;
		}

		public void GetSharedMaterials(List<Material> m)
		{
			m.Clear();
			m.AddRange(this.sharedMaterialsValue);
		}

		public void GetMaterials(List<Material> m)
		{
			this.GetSharedMaterials(m);
		}

		public bool HasPropertyBlock() => this.propertyBlock != null;

		public void SetPropertyBlock(MaterialPropertyBlock properties)
		{
			this.propertyBlock = properties;
		}

		public void SetPropertyBlock(MaterialPropertyBlock properties, int materialIndex)
		{
			this.propertyBlock = properties;
		}

		/// <summary>
		/// Leaves dest unchanged, while Unity copies the renderer's stored block into it.
		/// </summary>
		public void GetPropertyBlock(MaterialPropertyBlock dest)
		{
		}

		public void GetPropertyBlock(MaterialPropertyBlock dest, int materialIndex)
		{
		}
	}

	public class MeshRenderer : Renderer
	{
		public Mesh additionalVertexStreams { get; set; }
	}

	public enum SkinQuality
	{
		Auto = 0,
		Bone1 = 1,
		Bone2 = 2,
		Bone4 = 4
	}

	public enum MotionVectorGenerationMode
	{
		Camera = 0,
		Object = 1,
		ForceNoMotion = 2
	}
}

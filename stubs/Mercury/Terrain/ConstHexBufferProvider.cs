// Stand-in for the game's terrain renderer ConstHexBufferProvider.
using Cyrotor.Graphics;
using Cyrotor.Mercury.Terrain.GPUType;
using UnityEngine;

namespace Cyrotor.Mercury.Terrain
{
	public class ConstHexBufferProvider : Cyrotor.Graphics.LoadableBehaviour
	{
		public static class ShaderStrings
		{
			public static readonly int UseProceduralHexagonSculptingChains = UnityEngine.Shader.PropertyToID("UseProceduralHexagonSculptingChains");
		}

		protected uint constHexBufferWidth;

		protected uint constHexBufferHeight;

		protected int revisionIndex;

		protected ConstHexBufferComputeShaderSettings computeShaderSettingsLoaded = new ConstHexBufferComputeShaderSettings();

		public uint ConstHexBufferWidth => this.constHexBufferWidth;

		public uint ConstHexBufferHeight => this.constHexBufferHeight;

		public bool UseMapCycling { get; set; }

		public int RevisionIndex => this.revisionIndex;

		public int LakeTerrainTypeIndex { get; set; } = -1;


		public void ApplyVisibilityBuffer()
		{
		}

		public virtual ReadWriteBuffer1D<VisibilityEntry> VisibilityBuffer => default;
		public virtual bool ShowFogOfWar { get; set; }
		public virtual void AddDataToComputeShaderMaterial(ref ComputeShaderMaterial computeShaderMaterial)
		{
		}

		public virtual void AddDataToMaterialPropertyBlock(MaterialPropertyBlock materialPropertyBlock)
		{
		}

		public virtual string[] GetBiomeNames()
		{
			return default;
		}

		public virtual string[] GetTerrainTypeNames()
		{
			return default;
		}

		public virtual void SynchronizeMapData()
		{
		}

		protected virtual void OnPreCullEvent(Camera camera)
		{
		}

		protected virtual void OnEnable()
		{
			this.LoadIFN();
		}

		protected override void Load()
		{
			RenderContextAccess.AddInstance<ConstHexBufferProvider>(0, this);
		}

		protected override void Unload()
		{
			RenderContextAccess.RemoveInstance<ConstHexBufferProvider>(0, this);
		}
	}
}

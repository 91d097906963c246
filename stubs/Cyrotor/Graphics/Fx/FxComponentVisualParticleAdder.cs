// Stand-in for the graphics layer's effect component that holds debug particles; nothing renders, the data is only held.
using UnityEngine;

namespace Cyrotor.Graphics.Fx
{
	public class FxComponentVisualParticleAdder : FxComponent
	{
		public struct ParticleGPUData
		{
			public Vector4 Color;

			public uint Flags;

			public uint MeshIndex;

			public float Opacity;

			public Vector3 Pos;

			public Vector3 Size;

			public uint TextureCameraLayerIndex;

			public uint TextureIndex;

			public uint TextureLayerIndex;

			public Vector3 XAxis;

			public Vector3 YAxis;

			public static ParticleGPUData DefaultValue()
			{
				ParticleGPUData data = default(ParticleGPUData);
				data.Opacity = 1f;
				return data;
			}
		}

		private readonly System.Collections.Generic.List<int> oneFrameIndices = new System.Collections.Generic.List<int>();

		private Cyrotor.Graphics.Tools.DynamicIndexAllocator indices = new Cyrotor.Graphics.Tools.DynamicIndexAllocator(64);

		private ParticleGPUData[] particleGPUDatas = new ParticleGPUData[64];

		public ParticleGPUData[] ParticleGPUDatas
		{
			get
			{
				return this.particleGPUDatas;
			}
		}

		public int ReserveIndex()
		{
			int index = this.indices.ReserveIndex();
			if (index >= this.particleGPUDatas.Length)
			{
				System.Array.Resize(ref this.particleGPUDatas, this.indices.Capacity);
			}
			return index;
		}

		public int ReserveIndexForOneFrame()
		{
			int index = this.ReserveIndex();
			this.oneFrameIndices.Add(index);
			return index;
		}

		public void ReleaseIndex(int index)
		{
			this.indices.ReleaseIndex(index);
		}

		protected virtual void LateUpdate()
		{
			for (int index = 0; index < this.oneFrameIndices.Count; index++)
			{
				this.indices.ReleaseIndex(this.oneFrameIndices[index]);
			}
			this.oneFrameIndices.Clear();
		}
	}
}

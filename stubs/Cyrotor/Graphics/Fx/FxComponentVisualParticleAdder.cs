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

		private DynamicIndexAllocatorHolder indices = new DynamicIndexAllocatorHolder();

		private ParticleGPUData[] particleGPUDatas = new ParticleGPUData[0];

		public ParticleGPUData[] ParticleGPUDatas
		{
			get
			{
				return this.particleGPUDatas;
			}
		}

		public int ReserveIndex()
		{
			int index = this.indices.Reserve();
			if (index >= this.particleGPUDatas.Length)
			{
				System.Array.Resize(ref this.particleGPUDatas, System.Math.Max(index + 1, this.particleGPUDatas.Length * 2));
			}
			return index;
		}

		public int ReserveIndexForOneFrame()
		{
			int index = this.ReserveIndex();
			this.indices.Release(index);
			return index;
		}

		public void ReleaseIndex(int index)
		{
			this.indices.Release(index);
		}

		private class DynamicIndexAllocatorHolder
		{
			private readonly System.Collections.Generic.Stack<int> free = new System.Collections.Generic.Stack<int>();

			private int next;

			public int Reserve()
			{
				return this.free.Count > 0 ? this.free.Pop() : this.next++;
			}

			public void Release(int index)
			{
				if (index >= 0 && index < this.next && !this.free.Contains(index))
				{
					this.free.Push(index);
				}
			}
		}
	}
}

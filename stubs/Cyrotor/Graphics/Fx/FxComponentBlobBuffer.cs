// Stand-in for the graphics layer's effect component that holds a growable array of per-client data.
using System.Collections.Generic;

namespace Cyrotor.Graphics.Fx
{
	public class FxComponentBlobBuffer<T> : FxComponent where T : struct
	{
		public interface IBlobBufferClient
		{
			int RevisionIndex { get; }
		}

		private readonly Stack<int> freeIndices = new Stack<int>();

		private T[] datas = new T[1];

		private int count = 1;

		public T[] Datas
		{
			get
			{
				return this.datas;
			}
		}

		public bool IsDirty { get; private set; }

		public int AllocateData(int size)
		{
			if (size == 1 && this.freeIndices.Count > 0)
			{
				return this.freeIndices.Pop();
			}
			int index = this.count;
			this.count += System.Math.Max(1, size);
			if (this.count > this.datas.Length)
			{
				System.Array.Resize(ref this.datas, System.Math.Max(this.count, this.datas.Length * 2));
			}
			return index;
		}

		public int AllocateOneIndex(IBlobBufferClient client)
		{
			return this.AllocateData(1);
		}

		public void FreeOneIndex(int index, IBlobBufferClient client)
		{
			this.ReleaseIndex(index);
		}

		public void ReleaseIndex(int index)
		{
			if (index > 0 && index < this.count)
			{
				this.datas[index] = default(T);
				this.freeIndices.Push(index);
			}
		}

		public void MarkBufferDirty()
		{
			this.IsDirty = true;
		}
	}
}

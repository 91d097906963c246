// Stand-in for the graphics layer's allocator of reusable indices that grows its capacity on demand.
using System.Collections.Generic;

namespace Cyrotor.Graphics.Tools
{
	public struct DynamicIndexAllocator
	{
		public delegate void AllocatorSizeCallback(ref DynamicIndexAllocator allocator, int previousCapacity, int newCapacity);

		public AllocatorSizeCallback OnCapacityChanged;

		private Stack<int> freeIndices;

		private int next;

		public DynamicIndexAllocator(int capacity)
		{
			this.OnCapacityChanged = null;
			this.freeIndices = new Stack<int>();
			this.next = 0;
			this.Capacity = System.Math.Max(1, capacity);
			this.Count = 0;
		}

		public int Capacity { get; private set; }

		public int Count { get; private set; }

		public int ReserveIndex()
		{
			if (this.freeIndices == null)
			{
				this.freeIndices = new Stack<int>();
			}
			int index = this.freeIndices.Count > 0 ? this.freeIndices.Pop() : this.next++;
			this.Count++;
			if (index >= this.Capacity)
			{
				int previousCapacity = this.Capacity;
				this.Capacity = System.Math.Max(index + 1, this.Capacity * 2);
				AllocatorSizeCallback callback = this.OnCapacityChanged;
				if (callback != null)
				{
					callback(ref this, previousCapacity, this.Capacity);
				}
			}
			return index;
		}

		public void ReleaseIndex(int index)
		{
			if (this.freeIndices == null || index < 0 || index >= this.next || this.freeIndices.Contains(index))
			{
				return;
			}
			this.freeIndices.Push(index);
			this.Count--;
		}

		public void Clear(bool keepCapacity)
		{
			if (this.freeIndices != null)
			{
				this.freeIndices.Clear();
			}
			this.next = 0;
			this.Count = 0;
		}
	}
}

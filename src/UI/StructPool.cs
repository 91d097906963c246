/*
 * Stores values of a struct type in one list and reuses released slots through a free chain
 * threaded through the slots themselves. Callers hold integer indexes: GetOrCreate hands out an
 * index, Get returns a reference to its value for in-place edits, and Release puts the index back.
 */
using Cyrotor.UI;


namespace Cyrotor.Mercury.UI
{
  public struct StructPool<T>
    where T : struct
  {
    private struct Slot
    {
      public T Value;
      /// <summary>
      /// The index of the next free slot in the chain, or -1 at the end of the chain or while the
      /// slot is in use.
      /// </summary>
      public int NextFreeIndex;
    }

    private readonly T clearStruct;
    private PerformanceList<Slot> pool;
    /// <summary>
    /// The head of the free chain, or -1 when no slot is free. The most recently released slot is
    /// reused first.
    /// </summary>
    private int nextFreeIndex;

    public StructPool(T clear, int capacity)
    {
      this.clearStruct = clear;
      this.nextFreeIndex = -1;
      pool = new PerformanceList<Slot>(capacity);
      // The pre-filled slots start with the clear value but are not linked into the free chain.
      for (int idx = 0; idx < capacity; idx++)
      {
        this.pool.Data[idx] = new Slot
        {
          Value = clear,
          NextFreeIndex = -1,
        };
      }
    }

    public StructPool(T clear)
    {
      this.clearStruct = clear;
      this.nextFreeIndex = -1;
      pool = new PerformanceList<Slot>();
    }

    public int Count => this.pool.Count;

    public ref T Get(int index)
    {
      return ref this.pool.Data[index].Value;
    }

    public int GetOrCreate(bool doCreate = false)
    {
      int poolIndex = -1;
      // doCreate forces a new slot even when freed slots exist. A reused slot keeps the value it
      // held when it was released; only appended slots start as the clear value.
      if (!doCreate && this.nextFreeIndex >= 0)
      {
        poolIndex = nextFreeIndex;
        ref Slot slot = ref this.pool.Data[this.nextFreeIndex];
        this.nextFreeIndex = slot.NextFreeIndex;
        slot.NextFreeIndex = -1;
      }
      else
      {
        poolIndex = this.pool.Count;
        this.pool.Add(new Slot
        {
          Value = this.clearStruct,
          NextFreeIndex = -1,
        });
      }

      return poolIndex;
    }

    public void Release(int structIndex)
    {
      // Release links the slot in front of the chain: releasing 3 and then 5 makes the next two
      // calls return 5 and then 3.
      this.pool.Data[structIndex].NextFreeIndex = this.nextFreeIndex;
      this.nextFreeIndex = structIndex;
    }
  }
}

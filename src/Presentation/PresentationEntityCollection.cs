/*
 * Unordered list of entities kept in two parallel arrays, one of guids and one of entities, with
 * Count marking how many leading slots are in use. Lookups find a guid's index with Array.IndexOf
 * and read the entity at the same index, so every change must touch both arrays together.
 */
using System;
using Cyrotor.Mercury.Simulation;

namespace Cyrotor.Mercury.Presentation
{
public class PresentationEntityCollection<T> where T : PresentationEntity
  {
    public bool TryGet(SimulationEntityGUID guid, out T entity)
    {
      ulong value = (ulong)guid;
      int entityIndex = Array.IndexOf<ulong>(this.EntityGuids, value);
      if (entityIndex < 0)
      {
        entity = default(T);
        return false;
      }
      entity = this.Entities[entityIndex];
      return true;
    }

    public bool Contains(SimulationEntityGUID guid)
    {
      ulong value = (ulong)guid;
      int entityIndex = Array.IndexOf<ulong>(this.EntityGuids, value);
      return entityIndex >= 0;
    }

    public void Add(T entity)
    {
      // Doubles when only one free slot is left: with the initial 5 slots, adding at Count 4 grows
      // both arrays to 8.
      if (this.Count + 1 >= this.Entities.Length)
      {
        Array.Resize<T>(ref this.Entities, this.Count * 2);
        Array.Resize<ulong>(ref this.EntityGuids, this.Count * 2);
      }
      ulong simulationEntityGuid = entity.SimulationEntityGuid;
      this.EntityGuids[this.Count] = simulationEntityGuid;
      this.Entities[this.Count] = entity;
      this.Count++;
    }

    public bool Remove(T entity)
    {
      ulong simulationEntityGuid = entity.SimulationEntityGuid;
      int entityIndex = Array.IndexOf<ulong>(this.EntityGuids, simulationEntityGuid);
      if (entityIndex < 0)
      {
        return false;
      }
      // Both arrays get the same removal at the same index so guid and entity stay aligned.
      this.Entities.RemoveAt(entityIndex, default(T));
      this.EntityGuids.RemoveAt(entityIndex, 0UL);
      this.Count--;
      return true;
    }

    public void RemoveAt(int index)
    {
      this.Entities.RemoveAt(index, default(T));
      this.EntityGuids.RemoveAt(index, 0UL);
      this.Count--;
    }

    public void Clear()
    {
      // Only the used prefix is cleared; the arrays keep their capacity.
      Array.Clear(this.Entities, 0, this.Count);
      Array.Clear(this.EntityGuids, 0, this.Count);
      this.Count = 0;
    }

    public int Count = 0;

    public ulong[] EntityGuids = new ulong[5];

    public T[] Entities = new T[5];
  }
}

/*
 * Slot table of presentation entities of one type. Each slot holds an entity with a snapshot of
 * its guid and tile index, so lookups by guid or tile compare the snapshots rather than the
 * entities. Empty slots carry a null entity, tile index -1 and guid 0. EntityAccess.Init fills a
 * slot, ResizeIFN adds empty slots, and Release empties every slot while releasing its entity.
 * FillEntityInPositions sorts the requested tile indices once and binary searches them for each
 * slot, while the other finders scan linearly and return the first match.
 */
using System;
using System.Collections.Generic;
using Cyrotor.Mercury.Simulation;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
  /// <summary>
  /// Being a struct, copies share one Content array until ResizeIFN replaces it on the copy it was
  /// called on; other copies keep the old array.
  /// </summary>
  public struct PresentationEntityAccess<T> where T : PresentationEntity
  {
    public PresentationEntityAccess(uint size)
    {
      this.Content = new PresentationEntityAccess<T>.EntityAccess[(int)size];
      // The bool argument is not read; it only selects the constructor that makes the slot empty.
      PresentationEntityAccess<T>.EntityAccess emptyAccess = new PresentationEntityAccess<T>.EntityAccess(true);
      for (ulong slotIndex = 0UL; slotIndex < (ulong)size; slotIndex += 1UL)
      {
        this.Content[(int)slotIndex] = emptyAccess;
      }
    }

    public void Release(PresentationEntity.ReleasePolicy releasePolicy)
    {
      int slotCount = this.Content.Length;
      for (int i = 0; i < slotCount; i++)
      {
        this.Content[i].ReleaseEntity(releasePolicy);
      }
    }

    public void ResizeIFN(int size)
    {
      int currentLength = this.Content.Length;
      if (currentLength >= size)
      {
        return;
      }
      // Grows by at least 256 slots: with 100 slots and size 120 the table becomes 356. New slots
      // are set empty because a default EntityAccess would have tile index 0 and could match a
      // real tile.
      int newLength = Math.Max(currentLength + 256, size);
      Array.Resize<PresentationEntityAccess<T>.EntityAccess>(ref this.Content, newLength);
      for (int i = currentLength; i < newLength; i++)
      {
        this.Content[i] = new PresentationEntityAccess<T>.EntityAccess(true);
      }
    }

    /// <summary>
    /// Returns the entity of the first slot whose guid matches, or null when none does.
    /// </summary>
    public T FindById(ulong guid)
    {
      for (int i = 0; i < this.Content.Length; i++)
      {
        if (guid == this.Content[i].Guid)
        {
          return this.Content[i].Entity;
        }
      }
      return default(T);
    }

    public T FindByPosition(WorldPosition worldPosition)
    {
      int tileIndex = worldPosition.ToTileIndex();
      for (int i = 0; i < this.Content.Length; i++)
      {
        if (tileIndex == this.Content[i].TileIndex)
        {
          return this.Content[i].Entity;
        }
      }
      return default(T);
    }

    public void FillEntityInPositions(List<WorldPosition> positions, List<T> entities)
    {
      int count = positions.Count;
      // The output list is cleared first, unlike FillEntityAtPosition, which appends.
      entities.Clear();
      if (count == 0)
      {
        return;
      }
      // The cache is static, so it is shared by every table of the same T. It only grows, and only
      // its first count entries are used.
      if (PresentationEntityAccess<T>.tileIndexCache == null || PresentationEntityAccess<T>.tileIndexCache.Length < count)
      {
        PresentationEntityAccess<T>.tileIndexCache = new int[count];
      }
      for (int i = 0; i < count; i++)
      {
        int positionTileIndex = positions[i].ToTileIndex();
        PresentationEntityAccess<T>.tileIndexCache[i] = positionTileIndex;
      }
      // Sorting once allows the binary search below: for tiles 42, 7 and 19 the cache becomes 7,
      // 19, 42.
      AllocFreeSorter.Sort<int>(PresentationEntityAccess<T>.tileIndexCache, count, PresentationEntityAccess<T>.compareIntDelegate);
      int minTileIndex = PresentationEntityAccess<T>.tileIndexCache[0];
      int maxTileIndex = PresentationEntityAccess<T>.tileIndexCache[count - 1];
      int slotCount = this.Content.Length;
      for (int i = 0; i < slotCount; i++)
      {
        PresentationEntityAccess<T>.EntityAccess entityAccess = this.Content[i];
        int tileIndex = entityAccess.TileIndex;
        bool isInPositions = false;
        // The min/max test rejects out-of-range slots without searching. A slot at tile 19 then
        // finds it on the first probe: j 0, high 3, middle 1.
        if (tileIndex >= minTileIndex && tileIndex <= maxTileIndex)
        {
          int j = 0;
          int high = count;
          while (j < high)
          {
            int middle = (j + high) / 2;
            int middleTileIndex = PresentationEntityAccess<T>.tileIndexCache[middle];
            if (tileIndex == middleTileIndex)
            {
              isInPositions = true;
              break;
            }
            if (middleTileIndex < tileIndex)
            {
              j = middle + 1;
            }
            else
            {
              high = middle;
            }
          }
        }
        // Slots whose entity tests false, as an empty slot's does, are skipped. Each slot is
        // visited once, so duplicate positions still add an entity only once.
        if (isInPositions && entityAccess.Entity)
        {
          entities.Add(entityAccess.Entity);
        }
      }
    }

    public T FindByPosition(int tileIndex)
    {
      for (int i = 0; i < this.Content.Length; i++)
      {
        if (tileIndex == this.Content[i].TileIndex)
        {
          return this.Content[i].Entity;
        }
      }
      return default(T);
    }

    /// <summary>
    /// Appends every slot whose tile matches, so several entities on one tile are all returned.
    /// </summary>
    public void FillEntityAtPosition(WorldPosition worldPosition, List<PresentationEntity> entities)
    {
      int tileIndex = worldPosition.ToTileIndex();
      int slotCount = this.Content.Length;
      for (int i = 0; i < slotCount; i++)
      {
        if (tileIndex == this.Content[i].TileIndex)
        {
          entities.Add(this.Content[i].Entity);
        }
      }
    }

    /// <summary>
    /// Returns -1, 0 or 1 by comparison rather than left - right, which could overflow for values
    /// of opposite sign.
    /// </summary>
    private static int CompareInt(int left, int right)
    {
      if (left != right)
      {
        if (left >= right)
        {
          return 1;
        }
        return -1;
      }
      else
      {
        return 0;
      }
    }

    public PresentationEntityAccess<T>.EntityAccess[] Content;

    private static int[] tileIndexCache = null;

    /// <summary>
    /// Created once so that sorting does not allocate a new delegate on each call.
    /// </summary>
    private static AllocFreeSorter.Compare<int> compareIntDelegate = new AllocFreeSorter.Compare<int>(PresentationEntityAccess<T>.CompareInt);

    public struct EntityAccess
    {
      public T Entity;

      public int TileIndex;

      public ulong Guid;

      public EntityAccess(bool dummy)
      {
        this.Entity = default(T);
        this.TileIndex = -1;
        this.Guid = 0UL;
      }

      public void Init(T entity)
      {
        this.Entity = entity;
        // A snapshot: later UpdatePosition calls on the entity do not change this slot's
        // TileIndex.
        this.TileIndex = entity.TileIndex;
        this.Guid = entity.SimulationEntityGuid;
      }

      public void ReleaseEntity(PresentationEntity.ReleasePolicy releasePolicy)
      {
        // Releases the entity if present, then resets the slot to the empty values.
        if (this.Entity != null)
        {
          this.Entity.Release(releasePolicy);
        }
        this.Entity = default(T);
        this.TileIndex = -1;
        this.Guid = 0UL;
      }
    }
  }
}

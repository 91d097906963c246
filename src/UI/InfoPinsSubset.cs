/*
 * Mirrors a remote array of info structs into a local copy and keeps a pin cache entry registered
 * for each allocated slot. RefreshData runs only when the remote frame changes: it resizes the
 * local arrays, compares each remote slot with the previous local copy to register, unregister or
 * dirty cache entries, then copies the remote data over. Subclasses decide identity, allocation,
 * change and movement through the abstract members.
 */
using System;
using Cyrotor;
using Cyrotor.Mercury;
using Cyrotor.UI;
using UnityEngine;
using Cyrotor.Mercury.Presentation;

namespace Cyrotor.Mercury.UI
{
	public abstract class InfoPinsSubset<TInfo> : PinsSubset where TInfo : struct
	{
		/// <summary>
		/// The previous frame's data, compared slot by slot with the remote array before being
		/// overwritten.
		/// </summary>
		private PerformanceList<TInfo> localData = new PerformanceList<TInfo>(16);

		/// <summary>
		/// -1 means no frame has been processed yet, so the next remote frame is handled.
		/// </summary>
		private int localDataFrame = -1;

		/// <summary>
		/// Pin cache index per data slot, or -1 when that slot has no registered entry.
		/// </summary>
		private PerformanceList<int> cacheIndexPerDataIndex = new PerformanceList<int>(16);

		protected abstract void GetRemoteData(out TInfo[] array, out int length, out int frame);

		protected abstract bool IsSameEntity(ref TInfo lhs, ref TInfo rhs);

		protected abstract bool IsEntityAllocated(ref TInfo lhs);

		protected abstract bool HasChanged(ref TInfo lhs, ref TInfo rhs);

		protected abstract bool HasMoved(ref TInfo lhs, ref TInfo rhs);

		public override void OnPresentationShuttingDown()
		{
			localData.ClearArray();
			cacheIndexPerDataIndex.ClearArray();
			localDataFrame = -1;
			base.OnPresentationShuttingDown();
		}

		public ref TInfo GetData(int dataIndex)
		{
			// Reads the local copy, not the remote array, so callers see the data from the last
			// processed frame.
			return ref localData.Data[dataIndex];
		}

		protected int GetPinCacheIndexFor(int dataIndex)
		{
			return cacheIndexPerDataIndex.Data[dataIndex];
		}

		protected sealed override void RefreshData()
		{
			GetRemoteData(out var remoteData, out var length, out var frame);
			if (localDataFrame != frame)
			{
				int dataLength = AdjustLocalDataLength(length);
				if (dataLength > 0)
				{
					for (int i = 0; i < dataLength; i++)
					{
						ref TInfo remoteInfo = ref remoteData[i];
						ref TInfo localInfo = ref localData.Data[i];
						// Slots where both the old and the new data are unallocated are skipped
						// entirely.
						bool wasAllocated = IsEntityAllocated(ref localInfo);
						bool isAllocated = IsEntityAllocated(ref remoteInfo);
						if (wasAllocated || isAllocated)
						{
							if (IsSameEntity(ref remoteInfo, ref localInfo))
							{
								int cacheIndex = cacheIndexPerDataIndex.Data[i];
								// A slot holding the same entity may still lack an entry, for
								// example after it first appeared, so it is registered on demand.
								if (cacheIndex < 0)
								{
									cacheIndex = RegisterData(i);
									cacheIndexPerDataIndex.Data[i] = cacheIndex;
								}
								ref PinCache pinCache = ref GetPinCache(cacheIndex);
								if (HasChanged(ref remoteInfo, ref localInfo))
								{
									pinCache.Dirty |= PinCache.DirtyFlags.Data;
								}
								// The position is also refreshed while the last world position is
								// still at the origin (or is NaN), so a newly registered pin gets
								// placed even if the entity has not moved.
								if (!(pinCache.LastWorldPosition.sqrMagnitude > float.Epsilon) || HasMoved(ref remoteInfo, ref localInfo))
								{
									pinCache.Dirty |= PinCache.DirtyFlags.WorldPositions;
								}
							}
							else
							{
								int cacheIndex = cacheIndexPerDataIndex.Data[i];
								// A different entity in the same slot releases the old entry first
								// and registers a new one only if the new data is allocated;
								// otherwise the slot keeps -1.
								if (wasAllocated && cacheIndex >= 0)
								{
									UnregisterData(cacheIndex);
									cacheIndex = -1;
								}
								if (isAllocated)
								{
									cacheIndex = RegisterData(i);
								}
								cacheIndexPerDataIndex.Data[i] = cacheIndex;
							}
						}
					}
					// The copy happens after the comparison loop, since that loop needs the
					// previous frame's values in localData.
					Array.Copy(remoteData, localData.Data, dataLength);
				}
				localDataFrame = frame;
			}
		}

		private int AdjustLocalDataLength(int remoteDataLength)
		{
			int count = localData.Count;
			if (remoteDataLength != count)
			{
				if (count < remoteDataLength)
				{
					// When the array grows, the new slots start at -1 so the loop treats them as
					// unregistered.
					cacheIndexPerDataIndex.Resize(remoteDataLength);
					for (int i = count; i < remoteDataLength; i++)
					{
						cacheIndexPerDataIndex.Data[i] = -1;
					}
				}
				else
				{
					// When it shrinks, entries for the removed slots are unregistered first so no
					// cache entry points past the new length.
					for (int j = remoteDataLength; j < count; j++)
					{
						int cacheIndex = cacheIndexPerDataIndex.Data[j];
						if (cacheIndex >= 0)
						{
							UnregisterData(cacheIndex);
						}
						cacheIndexPerDataIndex.Data[j] = -1;
					}
					cacheIndexPerDataIndex.Resize(remoteDataLength);
				}
				localData.Resize(remoteDataLength);
			}
			return remoteDataLength;
		}
	}
}

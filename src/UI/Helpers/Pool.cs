/*
 * Keeps a list of idle UI components of type T that live under one root and are copied from a
 * sample component, so callers can reuse items instead of instantiating new ones. Load adopts
 * every T already under the root and keeps the root, the sample and the optional callbacks. After
 * Load, items are taken with GetOrCreateItem and handed back with ReleaseItem. ReserveItems and
 * DoReserveItems grow the root's children ahead of time, and LoadReservedItems adopts only the new
 * ones. Unload runs the unload callback on idle items and drops all state, so Load must be called
 * again before further use.
 */
using Cyrotor.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Cyrotor.Mercury.UI.Helpers
{
	public struct Pool<T> where T : UIComponent
	{
		private PerformanceList<T> pool;

		private UIComponent root;

		private T sample;

		private Action<T> onItemLoaded;

		private Action<T> onItemUnloaded;

		private T[] itemsBeforeReserve;

		public bool IsEmpty
		{
			get
			{
				return pool.Count == 0;
			}
		}

		public Transform RootTransform
		{
			get
			{
				return root.transform;
			}
		}

		public void Load(UIComponent root, PrefabReference prefab)
		{
			T sample = prefab.Transform.GetComponent<T>();
			Load(root, sample);
		}

		public void Load(UIComponent root, T sample)
		{
			Load(root, sample, null, null);
		}

		public void Load(UIComponent root, PrefabReference prefab, Action<T> onItemLoaded, Action<T> onItemUnloaded)
		{
			T sample = prefab.Transform.GetComponent<T>();
			Load(root, sample, onItemLoaded, onItemUnloaded);
		}

		public void Load(UIComponent root, PrefabReference prefab, Action<T> onItemLoaded)
		{
			Load(root, prefab, onItemLoaded, null);
		}

		public void Load(UIComponent root, T sample, Action<T> onItemLoaded)
		{
			Load(root, sample, onItemLoaded, null);
		}

		public void Load(UIComponent root, T sample, Action<T> onItemLoaded, Action<T> onItemUnloaded)
		{
			this.sample = sample;
			this.root = root;
			this.onItemLoaded = onItemLoaded;
			this.onItemUnloaded = onItemUnloaded;
			// Every T under the root is adopted as idle, including the root itself if it carries a
			// T, and each one gets loaded and passed to onItemLoaded exactly as a newly created
			// item would be.
			T[] childItems = this.root.GetComponentsInChildren<T>();
			int componentCount = childItems.Length;
			for (int i = 0; i < componentCount; i++)
			{
				T item = childItems[i];
				((UIBehaviour)(object)item).LoadIfNecessary();
				this.onItemLoaded?.Invoke(item);
				pool.Add(item);
			}
		}

		public void Unload()
		{
			if (onItemUnloaded != null)
			{
				// Only items still idle in the pool get the callback, walked from last to first;
				// items handed out and not released are not visited.
				for (int itemIndex = pool.Count - 1; itemIndex >= 0; itemIndex--)
				{
					onItemUnloaded(pool.Data[itemIndex]);
				}
			}
			pool.Clear();
			onItemLoaded = null;
			onItemUnloaded = null;
			root = null;
			sample = null;
		}

		public IEnumerator DoReserveItems(int count)
		{
			// The count is compared against idle items only, so items currently handed out do not
			// count toward the reservation.
			if (pool.Count >= count)
			{
				yield break;
			}
			// Handed-out items usually remain children of the root, so this snapshot keeps them
			// and any other existing children from being adopted a second time by
			// LoadReservedItems.
			itemsBeforeReserve = root.GetComponentsInChildren<T>();
			yield return root.UITransform.DoReserveChildren(count, ((Component)sample).transform, "Item");
			LoadReservedItems();
		}

		public void ReserveItems(int count)
		{
			if (pool.Count >= count)
			{
				return;
			}
			itemsBeforeReserve = root.GetComponentsInChildren<T>();
			root.UITransform.ReserveChildren(count, ((Component)sample).transform, "Item");
			LoadReservedItems();
		}

		/// <summary>
		/// An idle item is taken from index 0 when one exists and force is false; otherwise a new
		/// child is instantiated under the root from the sample, loaded and passed to onItemLoaded.
		/// The returned item is not tracked by the pool until it is passed to ReleaseItem.
		/// </summary>
		public T GetOrCreateItem(bool force = false)
		{
			T result = null;
			if (!force && pool.Count > 0)
			{
				result = pool.Data[0];
				pool.RemoveAt(0);
			}
			else
			{
				result = root.UITransform.InstantiateChild(((Component)sample).transform, null).GetComponent<T>();
				((UIBehaviour)result).LoadIfNecessary();
				onItemLoaded?.Invoke(result);
			}
			return result;
		}

		public void ReleaseItem(T item)
		{
			pool.Add(item);
			// Items are put back under the root so later scans of the root's children find them;
			// an item that is the root itself is not reparented onto itself.
			if ((Object)((Component)item).transform != (Object)((Component)root).transform)
			{
				((Component)item).transform.parent = ((Component)root).transform;
			}
		}
		/// <summary>
		/// Every T under root is scanned, and ones already in the pool or present before the
		/// reservation are blanked so only freshly reserved children are loaded and added.
		/// </summary>
		private void LoadReservedItems()
		{
			T[] childItems = root.GetComponentsInChildren<T>();
			int componentCount = childItems.Length;
			for (int i = 0; i < componentCount; i++)
			{
				T item = childItems[i];
				if (Contains(item) || (itemsBeforeReserve != null && Array.IndexOf(itemsBeforeReserve, item) >= 0))
				{
					childItems[i] = default(T);
				}
			}
			// Excluded entries were set to null in the first pass, so this pass adopts only the
			// entries still left in the array.
			for (int j = 0; j < componentCount; j++)
			{
				T loadedItem = childItems[j];
				if (!((Object)loadedItem == (Object)null))
				{
					((UIBehaviour)(object)loadedItem).LoadIfNecessary();
					onItemLoaded?.Invoke(loadedItem);
					pool.Add(loadedItem);
				}
			}
			// The snapshot is cleared so a later reservation cannot exclude items based on this
			// one.
			itemsBeforeReserve = null;
		}

		/// <summary>
		/// Returns false when any idle entry has been destroyed or is also listed as in use; the
		/// scan does not stop at the first problem.
		/// </summary>
		internal bool CheckPoolValidity(List<T> usedItems)
		{
			bool result = true;
			int count = pool.Count;
			for (int i = 0; i < count; i++)
			{
				T pooledItem = pool.Data[i];
				if ((Object)pooledItem == (Object)null)
				{
					result = false;
				}
				else if (usedItems.Contains(pooledItem))
				{
					result = false;
				}
			}
			return result;
		}

		private bool Contains(T item)
		{
			int count = pool.Count;
			for (int i = 0; i < count; i++)
			{
				// The comparison uses UnityEngine.Object equality, so a destroyed item is matched
				// as null rather than by reference alone.
				if ((Object)item == (Object)pool.Data[i])
				{
					return true;
				}
			}
			return false;
		}
	}
}

using System;
using System.Collections.Generic;
using Cyrotor.Framework;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Data.HelpLayer;
using Cyrotor.UI;
using UnityEngine;
using Guid = Cyrotor.Framework.Guid;

namespace Cyrotor.Mercury.UI.Helpers
{
    /// <summary>
    /// Creates a pool of objects mapped on a collection of definitions. Useful for object's lazy loading, loads objects only if we need them.
    /// </summary>
    /// <typeparam name="T">Unity Object to load.</typeparam>
    /// <typeparam name="TDefinition">Definition to map on. Must derive from <see cref="IPrefabReferenced"/>.</typeparam>
    public struct DefinitionCollectionPool<T, TDefinition> where T : UIComponent, IPrefabReferenced
                                                           where TDefinition : DatatableElement, IPrefabReferenced
    {
#region Public

        /// <summary>
        /// True if variables are null or pool contains no items.
        /// </summary>
        public bool IsEmpty
        {
            // Empty means every per-prefab list has zero items; prefab keys with empty lists still
            // count as empty.
            get
            {
                if (pools == null)
                    return true;
                foreach (PerformanceList<T> pool in pools.Values)
                {
                    if (pool.Count != 0)
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// The root parent transform.
        /// </summary>
        public Transform RootTransform => root.transform;

        /// <summary>
        /// Loads a <see cref="DefinitionCollectionPool"/> with zero created objects. Instantiеtion will happen on call <see cref="GetOrCreateItem"/>.
        /// </summary>
        /// <param name="root">Root transform parent for the instantiated objects.</param>
        /// <param name="onItemLoaded">Optional callback, called when an item is loaded.</param>
        /// <param name="onItemUnloaded">Optional callback, called when an item is unloaded.</param>
        public void Load (UIComponent root, Action<T> onItemLoaded = null, Action<T> onItemUnloaded = null)
        {
            this.root = root;
            pools = new Dictionary<Guid, PerformanceList<T>> ();
            authorisedPrefabGUID = new HashSet<Guid> ();
            this.onItemLoaded = onItemLoaded;
            this.onItemUnloaded = onItemUnloaded;
            IDatabase<TDefinition> definitionDatabase = Databases.GetDatabase<TDefinition> (false);
            // The database is fetched with false, and the null-conditional can yield null, which
            // the following loop treats as no definitions.
            TDefinition[] definitions = definitionDatabase?.GetOrderedValues ();

            foreach (TDefinition definition in definitions ?? Array.Empty<TDefinition> ())
            {
                authorisedPrefabGUID.Add (definition.PrefabGuid);
            }

            // Children already under the root are adopted into the pool so they are reused before
            // any new instance is made.
            T[] tChildsAlreadyInstantiated = this.root.GetComponentsInChildren<T> ();
            foreach (T childAlreadyInstantiated in tChildsAlreadyInstantiated)
            {
                // Each adopted child is loaded first so its PrefabGuid is valid for the lookup
                // below.
                childAlreadyInstantiated.LoadIfNecessary ();
                if (pools.TryGetValue (childAlreadyInstantiated.PrefabGuid, out PerformanceList<T> tempPool))
                {
                    // onItemLoaded only runs for children whose prefab already had a pool; the
                    // first child of each prefab is added without it.
                    this.onItemLoaded?.Invoke (childAlreadyInstantiated);
                    tempPool.Add (childAlreadyInstantiated);
                    // The pool list is written back after Add, which keeps the dictionary current
                    // if PerformanceList is a value type.
                    pools[childAlreadyInstantiated.PrefabGuid] = tempPool;

                }
                else
                {
                    tempPool = new PerformanceList<T> ();
                    tempPool.Add (childAlreadyInstantiated);
                    pools.Add (childAlreadyInstantiated.PrefabGuid, tempPool);
                }
            }
        }

        /// <summary>
        /// Loads the pool with callbacks that also take the item's definition and extra arguments.
        /// The pool knows no definition nor argument when it loads or unloads an item, so the
        /// callbacks get a null definition and no argument.
        /// </summary>
        public void Load (UIComponent root, Action<T, TDefinition, ArraySegment<object>> onItemLoaded, Action<T, ArraySegment<object>> onItemUnloaded)
        {
            Action<T> onLoaded = null;
            if (onItemLoaded != null)
            {
                onLoaded = item => onItemLoaded (item, null, default (ArraySegment<object>));
            }
            Action<T> onUnloaded = null;
            if (onItemUnloaded != null)
            {
                onUnloaded = item => onItemUnloaded (item, default (ArraySegment<object>));
            }
            this.Load (root, onLoaded, onUnloaded);
        }

        /// <summary>
        /// Unloads all items from pool and root transform.
        /// </summary>
        public void Unload ()
        {
            // Items are handed to the callback in reverse order, last released first; they stay in
            // the hierarchy because only the dictionary is cleared.
            if (onItemUnloaded != null)
            {
                foreach (PerformanceList<T> pool in pools.Values)
                {
                    int count = pool.Count;
                    for (int i = count - 1; i >= 0; i--)
                    {
                        onItemUnloaded.Invoke (pool.Data[i]);
                    }
                }
            }

            pools.Clear ();
            onItemLoaded = null;
            onItemUnloaded = null;
            // After Unload the struct needs another Load before use, since root and pools no
            // longer hold usable state.
            root = null;
        }

        /// <summary>
        /// Prepares item for use from a pool. If item is empty, instantiates a new item.
        /// </summary>
        /// <param name="definition">Definition for which we want to get an item from the pool.</param>
        /// <param name="force">If true, instantiates a new item, regardless of pool.</param>
        /// <returns>Item that matches definition.</returns>
        public T GetOrCreateItem (TDefinition definition, bool force = false)
        {
            T item = default;
            // A pooled item is reused only when not forced and one exists for this definition's
            // prefab; otherwise a new one is made under the root.
            if (!force && pools.ContainsKey (definition.PrefabGuid) && pools[definition.PrefabGuid].Count > 0)
            {
                // The oldest entry at index 0 is taken, so items come back in the order they were
                // released.
                item = pools[definition.PrefabGuid].Data[0];
                PerformanceList<T> pool = pools[definition.PrefabGuid];
                pool.RemoveAt (0);
                // Writing the list back keeps the removal in the dictionary when PerformanceList
                // is copied on read.
                pools[definition.PrefabGuid] = pool;
            }
            else
            {
                // Create a new item if currently applicable item is not inside pool.
                item = root.UITransform.InstantiateChild (definition.Prefab.Transform, (string)null)
                                              .GetComponent<T> ();
                // Only new instances get LoadIfNecessary and onItemLoaded; reused ones were loaded
                // on creation or adoption.
                item.LoadIfNecessary ();
                if (onItemLoaded != null)
                    onItemLoaded (item);
            }

            return item;
        }

        /// <summary>
        /// Marks item as ready for reuse, adds it to pool.
        /// </summary>
        /// <param name="item"></param>
        public void ReleaseItem (T item)
        {
            // Releasing the same item twice adds it twice; nothing here checks for duplicates.
            PerformanceList<T> tempPool;
            if (pools.ContainsKey (item.PrefabGuid))
            {
                tempPool = pools[item.PrefabGuid];
                tempPool.Add (item);
                pools[item.PrefabGuid] = tempPool;
            }
            else
            {
                tempPool = new PerformanceList<T> ();
                tempPool.Add (item);
                pools.Add (item.PrefabGuid, tempPool);
            }

            // Released items are moved back under the root so every pooled item stays a child of
            // it.
            if (item.transform != root.transform)
            {
                item.transform .parent = root.transform;
            }
        }
#endregion
        /// <summary>
        /// Returns false if any pooled entry was destroyed or is still among the given items in
        /// use; all entries are scanned, not stopping at the first fault.
        /// </summary>
        internal bool CheckPoolValidity (List<T> usedItems)
        {
            bool result = true;
            foreach (PerformanceList<T> pool in pools.Values)
            {
                int count = pool.Count;
                for (int i = 0; i < count; i++)
                {
                    T item = pool.Data[i];
                    if (item == null)
                    {
                        result = false;
                    }

                    else if (usedItems.Contains (item))
                    {
                        result = false;
                    }

                }
            }

            return result;
        }

        /// <summary>
        /// Membership is checked by reference only within the list for the item's own prefab.
        /// </summary>
        private bool Contains (T item)
        {
            if (!pools.ContainsKey (item.PrefabGuid))
            {
                return false;
            }

            PerformanceList<T> tempPool = pools[item.PrefabGuid];
            int count = tempPool.Count;
            for (int i = 0; i < count; i++)
            {
                if (item == tempPool.Data[i])
                {
                    return true;
                }
            }

            return false;
        }

#region Private

        /// <summary>
        /// Pool prefab GUID -> Pool (different pools for different prefabs).
        /// </summary>
        private Dictionary<Guid, PerformanceList<T>> pools;
        /// <summary>
        /// Prefab GUIDs that we will instantiate.
        /// </summary>
        private HashSet<Guid> authorisedPrefabGUID;
        /// <summary>
        /// Root transform parent for instantiated objects..
        /// </summary>
        private UIComponent root;

        /// <summary>
        /// Called after instantiation of an item.
        /// </summary>
        private Action<T> onItemLoaded;
        /// <summary>
        /// Called before instance destroy.
        /// </summary>
        private Action<T> onItemUnloaded;
#endregion Prviate

    }
}

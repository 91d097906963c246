/*
 * Reuses inactive instances of one prefab by keeping them on a stack. The constructor creates size
 * copies under the given transform. PullObject pops one, making a new batch of size copies first
 * when the stack is empty, and calls OnPullFromPool. ReturnObject resets an instance and pushes it
 * back.
 */
using System.Collections.Generic;
using Cyrotor.Mercury.Data.Presentation;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
	public class GameObjectPool<T> where T : MonoBehaviour, IGameObjectPoolable
	{
		private readonly T prefab;

		private readonly int size;

		private readonly string instanceName;

		private readonly Transform transform;

		private Stack<T> pool;

		public GameObjectPool(T prefab, int size, Transform transform, string name = null)
		{
			this.prefab = prefab;
			this.size = size;
			instanceName = name;
			this.transform = transform;
			this.pool = new Stack<T>(size);
			this.Fill(size);
		}

		public void Release()
		{
			// Destroys only the instances now on the stack; pulled instances that were never
			// returned are left alone. Because pool becomes null, any later Pull or Return call
			// fails.
			int count = pool.Count;
			for (int i = 0; i < count; i++)
			{
				Object.Destroy(pool.Pop());
			}
			pool = null;
		}

		public T PullObject()
		{
			if (pool.Count == 0)
			{
				Fill(size);
			}
			T result = pool.Pop();
			result.OnPullFromPool();
			return result;
		}

		public void ReturnObject(T instance)
		{
			instance.OnReturnToPool();
			instance.gameObject.SetActive(false);
			// Reparenting under the pool transform puts returned instances next to the ones Fill
			// created.
			instance.transform.parent = transform;
			if (!string.IsNullOrEmpty(instanceName))
			{
				instance.name = instanceName;
			}
			pool.Push(instance);
		}

		private void Fill(int size)
		{
			for (int i = 0; i < size; i++)
			{
				T value = Object.Instantiate(prefab, transform);
				value.gameObject.SetActive(false);
				if (!string.IsNullOrEmpty(instanceName))
				{
					value.name = instanceName;
				}
				pool.Push(value);
			}
		}
	}
}

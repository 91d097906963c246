// Stand-in for the engine's material and shader property storage.
using System.Collections.Generic;

namespace UnityEngine
{
	internal sealed class PropertyStore
	{
		private readonly Dictionary<int, object> values = new Dictionary<int, object>();

		public int Count => this.values.Count;

		public void Set(int id, object value)
		{
			this.values[id] = value;
		}

		public T Get<T>(int id, T fallback)
		{
			return this.values.TryGetValue(id, out object value) && value is T typed ? typed : fallback;
		}

		public bool Has(int id)
		{
			return this.values.ContainsKey(id);
		}

		public void Clear()
		{
			this.values.Clear();
		}

		public void CopyFrom(PropertyStore other)
		{
			foreach (KeyValuePair<int, object> pair in other.values)
			{
				this.values[pair.Key] = pair.Value;
			}
		}
	}
}

// Stand-in for the framework's session metadata: a key-value store that raises change events, read and written from any thread.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Cyrotor.Framework.Session
{
	public interface IMetadataReader
	{
		T GetMetadata<T>(string key, T defaultValue = default(T));

		bool TryGetMetadata<T>(string key, out T value);
	}

	public interface IMetadataController : IMetadataReader
	{
		void SetMetadata<T>(string key, T value);
	}

	public class MetadataCollection : IMetadataController, IEnumerable<Metadata>
	{
		private readonly Dictionary<string, string> values = new Dictionary<string, string>();

		private readonly Dictionary<string, MetadataPolicy> policies = new Dictionary<string, MetadataPolicy>();

		public event EventHandler<MetadataChangeEventArgs> MetadataChange;

		public int Count
		{
			get
			{
				lock (this.values)
				{
					return this.values.Count;
				}
			}
		}

		public string GetMetadata(string key)
		{
			lock (this.values)
			{
				return key != null && this.values.TryGetValue(key, out string value) ? value : null;
			}
		}

		public T GetMetadata<T>(string key, T defaultValue = default(T))
		{
			return this.TryGetMetadata(key, out T value) ? value : defaultValue;
		}

		public bool TryGetMetadata<T>(string key, out T value)
		{
			value = default(T);
			string text = this.GetMetadata(key);
			if (text == null)
			{
				return false;
			}
			try
			{
				if (typeof(T) == typeof(string))
				{
					value = (T)(object)text;
				}
				else if (typeof(T).IsEnum)
				{
					value = (T)Enum.Parse(typeof(T), text, true);
				}
				else
				{
					value = (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
				}
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public void SetMetadata<T>(string key, T value)
		{
			if (key == null)
			{
				return;
			}
			string text = Convert.ToString(value, CultureInfo.InvariantCulture);
			lock (this.values)
			{
				if (this.values.TryGetValue(key, out string previous) && previous == text)
				{
					return;
				}
				this.values[key] = text;
			}
			this.MetadataChange?.Invoke(this, new MetadataChangeEventArgs(key, text, Networking.NetworkIdentifier.Zero));
		}

		public bool RemoveMetadata(string key)
		{
			lock (this.values)
			{
				return key != null && this.values.Remove(key);
			}
		}

		public void SetMetadataPolicy(string key, MetadataPolicy policy)
		{
			this.policies[key] = policy;
		}

		public MetadataPolicy GetMetadataPolicy(string key)
		{
			return this.policies.TryGetValue(key, out MetadataPolicy policy) ? policy : MetadataPolicy.None;
		}

		public KeyValuePair<string, string>[] ToArray()
		{
			lock (this.values)
			{
				var array = new KeyValuePair<string, string>[this.values.Count];
				((ICollection<KeyValuePair<string, string>>)this.values).CopyTo(array, 0);
				return array;
			}
		}

		public IEnumerator<Metadata> GetEnumerator()
		{
			foreach (KeyValuePair<string, string> pair in this.ToArray())
			{
				yield return new Metadata(pair.Key, pair.Value);
			}
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		public void Clear()
		{
			lock (this.values)
			{
				this.values.Clear();
			}
		}
	}

	[Serializable]
	public struct Metadata
	{
		public string Key;

		public string Value;

		public Metadata(string key, string value)
		{
			this.Key = key;
			this.Value = value;
		}

		public static implicit operator Metadata(KeyValuePair<string, string> pair)
		{
			return new Metadata(pair.Key, pair.Value);
		}

		public override string ToString()
		{
			return this.Key + "=" + this.Value;
		}
	}
}

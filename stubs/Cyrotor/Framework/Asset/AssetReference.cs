// Stand-in for the framework's serialized reference to an asset by identifier.
using System;
using System.Collections;

namespace Cyrotor.Framework.Asset
{
	[Serializable]
	public struct AssetReference<T>
	{
		public Guid Guid;

		private T loadedValue;

		private bool loaded;

		public T Value
		{
			get
			{
				if (this.loaded)
				{
					return this.loadedValue;
				}
				return this.Guid.IsNull ? default(T) : AssetDatabase.TryLoadAsset<T>(this.Guid);
			}
		}

		public bool IsLoaded
		{
			get
			{
				return this.loaded;
			}
		}

		public void Load()
		{
			if (!this.loaded && !this.Guid.IsNull)
			{
				this.loadedValue = AssetDatabase.TryLoadAsset<T>(this.Guid);
				this.loaded = true;
			}
		}

		public void Load(uint priority)
		{
			this.Load();
		}

		public void RequestAsyncLoading()
		{
			this.Load();
		}

		public void RequestAsyncLoading(uint priority)
		{
			this.Load();
		}

		public IEnumerator DoLoadAsync()
		{
			this.Load();
			return Array.Empty<object>().GetEnumerator();
		}

		public IEnumerator DoLoadAsync(uint priority)
		{
			return this.DoLoadAsync();
		}

		public override bool Equals(object obj)
		{
			return obj is AssetReference<T> other && this.Guid.Equals(other.Guid);
		}

		public override int GetHashCode()
		{
			return this.Guid.GetHashCode();
		}

		public static bool operator ==(AssetReference<T> left, AssetReference<T> right)
		{
			return left.Guid.Equals(right.Guid);
		}

		public static bool operator !=(AssetReference<T> left, AssetReference<T> right)
		{
			return !(left == right);
		}
	}
}

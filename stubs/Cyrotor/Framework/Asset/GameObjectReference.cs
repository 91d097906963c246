// Stand-in for the framework's serialized reference to a prefab by identifier: loading yields the placeholder the engine stand-in makes.
using System;
using System.Collections;
using UnityEngine;

namespace Cyrotor.Framework.Asset
{
	[Serializable]
	public class GameObjectReference
	{
		public Guid Guid;

		private GameObject value;

		public GameObject Value
		{
			get
			{
				return this.value;
			}
		}

		public bool IsLoaded
		{
			get
			{
				return this.value != null;
			}
		}

		public void Load()
		{
			if (this.value == null && !this.Guid.IsNull)
			{
				this.value = AssetDatabase.TryLoadAsset<GameObject>(this.Guid) ?? new GameObject("Prefab " + this.Guid.ToString());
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
	}
}

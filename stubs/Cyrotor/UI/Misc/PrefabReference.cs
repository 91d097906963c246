// Stand-in for the maker's prefab reference: loading yields the placeholder the engine stand-in makes.
using System;
using System.Collections;
using UnityEngine;

namespace Cyrotor.UI
{
	[Serializable]
	public class PrefabReference : ISerializationCallbackReceiver
	{
		[SerializeField]
		private Framework.Guid guid;

		private GameObject value;

		public PrefabReference()
		{
		}

		public PrefabReference(Framework.Guid guid)
		{
			this.guid = guid;
		}

		public PrefabReference(GameObject value)
		{
			this.value = value;
		}

		internal PrefabReference(Framework.Guid guid, GameObject value)
		{
			this.guid = guid;
			this.value = value;
		}

		public Framework.Guid Guid
		{
			get
			{
				return this.guid;
			}
		}

		public bool IsLoaded
		{
			get
			{
				return this.value != null;
			}
		}

		public GameObject Value
		{
			get
			{
				return this.value;
			}
		}

		public Transform Transform
		{
			get
			{
				return this.value != null ? this.value.transform : null;
			}
		}

		public void Load()
		{
			if (this.value == null)
			{
				this.value = (GameObject)Resources.Load("Prefab " + this.guid.ToString());
			}
		}

		public IEnumerator DoLoadAsync()
		{
			this.Load();
			yield break;
		}

		public void Unload()
		{
			this.value = null;
		}

		void ISerializationCallbackReceiver.OnBeforeSerialize()
		{
		}

		void ISerializationCallbackReceiver.OnAfterDeserialize()
		{
			this.Load();
		}
	}
}

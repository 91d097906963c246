// Stand-in for the engine's Component.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject gameObjectValue;

		public GameObject gameObject => this.gameObjectValue;
		/// <summary>
		/// Null in this stub when no game object is set; in Unity a live component always belongs
		/// to one, so this is never null there.
		/// </summary>
		public Transform transform => this.gameObjectValue?.transformComponent;

		public string tag
		{
			get => this.gameObjectValue.tag;
			set => this.gameObjectValue.tag = value;
		}

		internal override string GetObjectName()
		{
			return this.gameObjectValue != null ? this.gameObjectValue.name : base.GetObjectName();
		}

		internal override void SetObjectName(string value)
		{
			if (this.gameObjectValue != null)
			{
				this.gameObjectValue.name = value;
			}
			else
			{
				base.SetObjectName(value);
			}
		}

		public bool CompareTag(string tag)
		{
			return this.gameObjectValue.CompareTag(tag);
		}

		public T GetComponent<T>()
		{
			return this.gameObjectValue.GetComponent<T>();
		}

		public Component GetComponent(Type type)
		{
			return this.gameObjectValue.GetComponent(type);
		}

		public Component GetComponent(string type)
		{
			return this.gameObjectValue.GetComponent(type);
		}

		public bool TryGetComponent<T>(out T component)
		{
			return this.gameObjectValue.TryGetComponent(out component);
		}

		public bool TryGetComponent(Type type, out Component component)
		{
			return this.gameObjectValue.TryGetComponent(type, out component);
		}

		public T[] GetComponents<T>()
		{
			return this.gameObjectValue.GetComponents<T>();
		}

		public Component[] GetComponents(Type type)
		{
			return this.gameObjectValue.GetComponents(type);
		}

		public void GetComponents<T>(List<T> results)
		{
			this.gameObjectValue.GetComponents(results);
		}

		public T GetComponentInChildren<T>()
		{
			return this.gameObjectValue.GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return this.gameObjectValue.GetComponentInChildren<T>(includeInactive);
		}

		public Component GetComponentInChildren(Type t)
		{
			return this.gameObjectValue.GetComponentInChildren(t, false);
		}

		public Component GetComponentInChildren(Type t, bool includeInactive)
		{
			return this.gameObjectValue.GetComponentInChildren(t, includeInactive);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return this.gameObjectValue.GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return this.gameObjectValue.GetComponentsInChildren<T>(includeInactive);
		}

		public void GetComponentsInChildren<T>(List<T> results)
		{
			this.gameObjectValue.GetComponentsInChildren(false, results);
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
		{
			this.gameObjectValue.GetComponentsInChildren(includeInactive, result);
		}

		public Component[] GetComponentsInChildren(Type t)
		{
			return this.gameObjectValue.GetComponentsInChildren(t, false);
		}

		public Component[] GetComponentsInChildren(Type t, bool includeInactive)
		{
			return this.gameObjectValue.GetComponentsInChildren(t, includeInactive);
		}

		public T GetComponentInParent<T>()
		{
			return this.gameObjectValue.GetComponentInParent<T>(false);
		}

		public T GetComponentInParent<T>(bool includeInactive)
		{
			return this.gameObjectValue.GetComponentInParent<T>(includeInactive);
		}

		public Component GetComponentInParent(Type t)
		{
			return this.gameObjectValue.GetComponentInParent(t, false);
		}

		public T[] GetComponentsInParent<T>()
		{
			return this.gameObjectValue.GetComponentsInParent<T>(false);
		}

		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			return this.gameObjectValue.GetComponentsInParent<T>(includeInactive);
		}

		public void GetComponentsInParent<T>(bool includeInactive, List<T> results)
		{
			this.gameObjectValue.GetComponentsInParent(includeInactive, results);
		}

		public void SendMessage(string methodName)
		{
			this.gameObjectValue.SendMessage(methodName);
		}

		public void SendMessage(string methodName, object value)
		{
			this.gameObjectValue.SendMessage(methodName, value);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			this.gameObjectValue.SendMessage(methodName, value, options);
		}

		public void BroadcastMessage(string methodName)
		{
			this.gameObjectValue.BroadcastMessage(methodName);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			this.gameObjectValue.BroadcastMessage(methodName, parameter, options);
		}
	}
}

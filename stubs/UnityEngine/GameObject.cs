// Stand-in for the engine's GameObject.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Transform transformComponent;
		internal bool activeSelfValue = true;
		internal bool isAsset;
		internal bool isPlaceholder;
		internal int sceneHandle = SceneManager.CurrentSceneHandle;

		public GameObject()
			: this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			this.CreateTransform(typeof(Transform));
			Engine.Register(this);
		}

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			Type transformType = typeof(Transform);
			foreach (Type type in components)
			{
				if (type != null && typeof(Transform).IsAssignableFrom(type))
				{
					transformType = type;
				}
			}
			this.CreateTransform(transformType);
			Engine.Register(this);
			foreach (Type type in components)
			{
				if (type != null && !typeof(Transform).IsAssignableFrom(type))
				{
					this.AddComponent(type);
				}
			}
		}

		internal GameObject(string name, Type transformType, bool isAsset)
		{
			this.name = name;
			this.isAsset = isAsset;
			this.CreateTransform(transformType ?? typeof(Transform));
			Engine.Register(this);
		}

		private void CreateTransform(Type transformType)
		{
			Transform created = (Transform)Activator.CreateInstance(transformType, true);
			created.gameObjectValue = this;
			this.transformComponent = created;
			this.components.Add(created);
		}

		public Transform transform => this.transformComponent;
		public GameObject gameObject => this;
		public bool activeSelf => this.activeSelfValue;

		public bool activeInHierarchy
		{
			get
			{
				if (this.isDestroyed || !this.activeSelfValue)
				{
					return false;
				}
				Transform parent = this.transformComponent.parentTransform;
				return parent == null || parent.gameObjectValue.activeInHierarchy;
			}
		}

		public int layer { get; set; }
		/// <summary>
		/// Any string is accepted here and compared as is; Unity rejects tags that are not defined
		/// in the project.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public bool isStatic { get; set; }
		public Scene scene => new Scene { handleValue = this.transformComponent.root.gameObjectValue.sceneHandle };

		public bool CompareTag(string tag)
		{
			return this.tag == tag;
		}

		public void SetActive(bool value)
		{
			if (this.activeSelfValue == value)
			{
				return;
			}
			Engine.ChangeActive(this, () => this.activeSelfValue = value);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)this.AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			return Engine.AddComponent(this, componentType, true);
		}

		public T GetComponent<T>()
		{
			return (T)(object)this.GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component component in this.components)
			{
				if (!component.isDestroyed && type.IsInstanceOfType(component))
				{
					return component;
				}
			}
			// A placeholder object asks Engine.AddPlaceholderComponent for a missing component, so
			// it can get one that was never added, which Unity never does.
			if (this.isPlaceholder && !this.isDestroyed)
			{
				return Engine.AddPlaceholderComponent(this, type);
			}
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component component in this.components)
			{
				if (!component.isDestroyed && component.GetType().Name == type)
				{
					return component;
				}
			}
			return null;
		}

		public bool TryGetComponent<T>(out T component)
		{
			component = this.GetComponent<T>();
			return component != null && !(component is Object o && o == null);
		}

		public bool TryGetComponent(Type type, out Component component)
		{
			component = this.GetComponent(type);
			return component != null;
		}

		public T[] GetComponents<T>()
		{
			List<T> results = new List<T>();
			this.GetComponents(results);
			return results.ToArray();
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> results = new List<Component>();
			foreach (Component component in this.components)
			{
				if (!component.isDestroyed && type.IsInstanceOfType(component))
				{
					results.Add(component);
				}
			}
			return results.ToArray();
		}

		public void GetComponents<T>(List<T> results)
		{
			results.Clear();
			foreach (Component component in this.components)
			{
				if (!component.isDestroyed && component is T typed)
				{
					results.Add(typed);
				}
			}
		}

		public T GetComponentInChildren<T>()
		{
			return this.GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return (T)(object)this.GetComponentInChildren(typeof(T), includeInactive);
		}

		public Component GetComponentInChildren(Type type)
		{
			return this.GetComponentInChildren(type, false);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !this.activeInHierarchy)
			{
				return null;
			}
			Component own = this.GetComponent(type);
			if (own != null)
			{
				return own;
			}
			foreach (Transform child in this.transformComponent.children.ToArray())
			{
				Component found = child.gameObjectValue.GetComponentInChildren(type, includeInactive);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>()
		{
			return this.GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> results = new List<T>();
			this.GetComponentsInChildren(includeInactive, results);
			return results.ToArray();
		}

		public void GetComponentsInChildren<T>(List<T> results)
		{
			this.GetComponentsInChildren(false, results);
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			results.Clear();
			this.CollectInChildren(includeInactive, results);
		}

		public Component[] GetComponentsInChildren(Type type)
		{
			return this.GetComponentsInChildren(type, false);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> results = new List<Component>();
			this.CollectInChildren(includeInactive, results);
			return results.FindAll(c => type.IsInstanceOfType(c)).ToArray();
		}

		private void CollectInChildren<T>(bool includeInactive, List<T> results)
		{
			if (!includeInactive && !this.activeInHierarchy)
			{
				return;
			}
			foreach (Component component in this.components)
			{
				if (!component.isDestroyed && component is T typed)
				{
					results.Add(typed);
				}
			}
			foreach (Transform child in this.transformComponent.children.ToArray())
			{
				child.gameObjectValue.CollectInChildren(includeInactive, results);
			}
		}

		public T GetComponentInParent<T>()
		{
			return this.GetComponentInParent<T>(false);
		}

		public T GetComponentInParent<T>(bool includeInactive)
		{
			return (T)(object)this.GetComponentInParent(typeof(T), includeInactive);
		}

		public Component GetComponentInParent(Type type)
		{
			return this.GetComponentInParent(type, false);
		}

		public Component GetComponentInParent(Type type, bool includeInactive)
		{
			Transform current = this.transformComponent;
			while (current != null)
			{
				GameObject owner = current.gameObjectValue;
				if (includeInactive || owner.activeInHierarchy)
				{
					Component found = owner.GetComponent(type);
					if (found != null)
					{
						return found;
					}
				}
				current = current.parentTransform;
			}
			return null;
		}

		public T[] GetComponentsInParent<T>()
		{
			return this.GetComponentsInParent<T>(false);
		}

		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			List<T> results = new List<T>();
			this.GetComponentsInParent(includeInactive, results);
			return results.ToArray();
		}

		public void GetComponentsInParent<T>(bool includeInactive, List<T> results)
		{
			results.Clear();
			Transform current = this.transformComponent;
			while (current != null)
			{
				GameObject owner = current.gameObjectValue;
				if (includeInactive || owner.activeInHierarchy)
				{
					foreach (Component component in owner.components)
					{
						if (!component.isDestroyed && component is T typed)
						{
							results.Add(typed);
						}
					}
				}
				current = current.parentTransform;
			}
		}

		public void SendMessage(string methodName)
		{
			this.SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			this.SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		/// <summary>
		/// The options argument is ignored, so RequireReceiver reports nothing when no component
		/// handles the message, unlike Unity.
		/// </summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			foreach (Component component in this.components.ToArray())
			{
				if (component is MonoBehaviour behaviour && !behaviour.isDestroyed)
				{
					Engine.SendMessageWithValue(behaviour, methodName, value);
				}
			}
		}

		public void BroadcastMessage(string methodName)
		{
			this.BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			this.SendMessage(methodName, parameter, options);
			foreach (Transform child in this.transformComponent.children.ToArray())
			{
				child.gameObjectValue.BroadcastMessage(methodName, parameter, options);
			}
		}

		public static GameObject Find(string name)
		{
			return Engine.FindGameObject(name);
		}

		public static GameObject FindWithTag(string tag)
		{
			return Engine.FindGameObjectWithTag(tag);
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			return Engine.FindGameObjectWithTag(tag);
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Engine.FindGameObjectsWithTag(tag);
		}

		/// <summary>
		/// Unlike Unity, no mesh, renderer or collider is added; the object only takes the
		/// primitive's name and a Transform.
		/// </summary>
		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			return new GameObject(type.ToString());
		}
	}
}

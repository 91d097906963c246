// Stand-in for the engine's Object.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		private static int nextInstanceId;
		private int instanceId;
		private string objectName;
		internal bool isDestroyed;

		public Object()
		{
			this.instanceId = System.Threading.Interlocked.Increment(ref nextInstanceId);
		}

		public string name
		{
			get
			{
				return this.GetObjectName();
			}
			set
			{
				this.SetObjectName(value);
			}
		}

		public HideFlags hideFlags { get; set; }

		internal virtual string GetObjectName()
		{
			return this.objectName ?? string.Empty;
		}

		internal virtual void SetObjectName(string value)
		{
			this.objectName = value;
		}

		internal Object CloneObject()
		{
			Object copy = (Object)this.MemberwiseClone();
			copy.instanceId = System.Threading.Interlocked.Increment(ref nextInstanceId);
			copy.isDestroyed = false;
			return copy;
		}

		public int GetInstanceID()
		{
			return this.instanceId;
		}

		public override int GetHashCode()
		{
			return this.instanceId;
		}

		public override bool Equals(object other)
		{
			Object otherObject = other as Object;
			if (otherObject == null && other != null && !(other is Object))
			{
				return false;
			}
			return CompareBaseObjects(this, otherObject);
		}

		public override string ToString()
		{
			return this.name + " (" + this.GetType().FullName + ")";
		}

		private static bool CompareBaseObjects(Object lhs, Object rhs)
		{
			bool lhsNull = (object)lhs == null || lhs.isDestroyed;
			bool rhsNull = (object)rhs == null || rhs.isDestroyed;
			if (lhsNull && rhsNull)
			{
				return true;
			}
			if (lhsNull || rhsNull)
			{
				return false;
			}
			return ReferenceEquals(lhs, rhs);
		}

		public static bool operator ==(Object x, Object y)
		{
			return CompareBaseObjects(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !CompareBaseObjects(x, y);
		}

		public static implicit operator bool(Object exists)
		{
			return !CompareBaseObjects(exists, null);
		}

		public static void Destroy(Object obj)
		{
			Engine.Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			Engine.Destroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			Engine.DestroyImmediate(obj);
		}

		/// <summary>
		/// The flag is ignored here, while Unity refuses to destroy an asset unless it is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			Engine.DestroyImmediate(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject gameObject = target as GameObject ?? (target as Component)?.gameObjectValue;
			if (gameObject != null)
			{
				gameObject.transformComponent.root.gameObjectValue.sceneHandle = -1;
			}
		}

		public static Object Instantiate(Object original)
		{
			return Engine.Instantiate(original, null, false, null, null);
		}

		public static Object Instantiate(Object original, Transform parent)
		{
			return Engine.Instantiate(original, parent, false, null, null);
		}

		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
		{
			return Engine.Instantiate(original, parent, instantiateInWorldSpace, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Engine.Instantiate(original, null, true, position, rotation);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
		{
			return Engine.Instantiate(original, parent, true, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Engine.Instantiate(original, null, false, null, null);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Engine.Instantiate(original, parent, false, null, null);
		}

		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			return (T)Engine.Instantiate(original, parent, worldPositionStays, null, null);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Engine.Instantiate(original, null, true, position, rotation);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			return (T)Engine.Instantiate(original, parent, true, position, rotation);
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)Engine.FindObjectOfType(typeof(T), false);
		}

		public static T FindObjectOfType<T>(bool includeInactive) where T : Object
		{
			return (T)Engine.FindObjectOfType(typeof(T), includeInactive);
		}

		public static Object FindObjectOfType(Type type)
		{
			return Engine.FindObjectOfType(type, false);
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return Engine.FindObjectsOfType<T>(false);
		}

		public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
		{
			return Engine.FindObjectsOfType<T>(includeInactive);
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = Engine.FindObjects(type, false);
			return found.ToArray();
		}
	}
}

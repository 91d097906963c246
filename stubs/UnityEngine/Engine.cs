// Stand-in for the engine's native side: object registry, messages, coroutines, destruction and placeholders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Engine
	{
		private const BindingFlags InstanceMembers = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		private const int PlaceholderDepth = 8;

		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		private static readonly List<Object> pendingDestroy = new List<Object>();
		private static readonly List<KeyValuePair<Object, float>> timedDestroy = new List<KeyValuePair<Object, float>>();
		private static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> messageCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
		private static bool behavioursDirty;

		private sealed class InvokeEntry
		{
			public MonoBehaviour owner;
			public string methodName;
			public float time;
			public float repeatRate;
		}

		internal static void Reset()
		{
			foreach (GameObject root in roots.ToArray())
			{
				DestroyImmediate(root);
			}
			roots.Clear();
			behaviours.Clear();
			pendingStart.Clear();
			coroutines.Clear();
			pendingDestroy.Clear();
			timedDestroy.Clear();
			invokes.Clear();
		}

		internal static void Register(GameObject gameObject)
		{
			if (!gameObject.isAsset)
			{
				roots.Add(gameObject);
			}
		}

		internal static void AddRoot(GameObject gameObject)
		{
			if (!gameObject.isAsset && !roots.Contains(gameObject))
			{
				roots.Add(gameObject);
			}
		}

		internal static void RemoveRoot(GameObject gameObject)
		{
			roots.Remove(gameObject);
		}

		internal static int RootIndex(GameObject gameObject)
		{
			return Math.Max(0, roots.IndexOf(gameObject));
		}

		internal static void SetRootIndex(GameObject gameObject, int index)
		{
			if (!roots.Remove(gameObject))
			{
				return;
			}
			index = Math.Max(0, Math.Min(index, roots.Count));
			roots.Insert(index, gameObject);
		}

		internal static IEnumerable<Type> SafeTypes(Assembly assembly)
		{
			try
			{
				return assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				return Array.FindAll(e.Types, t => t != null);
			}
		}

		private static bool IsEngineBase(Type type)
		{
			return type == typeof(MonoBehaviour) || type == typeof(Behaviour) || type == typeof(Component) || type == typeof(Object) || type == typeof(Transform) || type == typeof(RectTransform) || type == typeof(ScriptableObject) || type == typeof(object);
		}

		/// <summary>
		/// Only methods with no parameters are matched, so a message that Unity calls with an
		/// argument, such as OnApplicationPause(bool), is never found through this lookup.
		/// </summary>
		internal static MethodInfo FindMessage(Type type, string name)
		{
			lock (messageCache)
			{
				if (!messageCache.TryGetValue(type, out Dictionary<string, MethodInfo> methods))
				{
					methods = new Dictionary<string, MethodInfo>();
					messageCache[type] = methods;
				}
				if (methods.TryGetValue(name, out MethodInfo found))
				{
					return found;
				}
				for (Type current = type; current != null && !IsEngineBase(current); current = current.BaseType)
				{
					foreach (MethodInfo method in current.GetMethods(InstanceMembers))
					{
						if (method.Name == name && method.GetParameters().Length == 0 && !method.IsGenericMethodDefinition)
						{
							found = method;
							break;
						}
					}
					if (found != null)
					{
						break;
					}
				}
				methods[name] = found;
				return found;
			}
		}

		internal static bool HasMessage(MonoBehaviour behaviour, string name)
		{
			return FindMessage(behaviour.GetType(), name) != null;
		}

		internal static object CallMessage(Object target, string name)
		{
			MethodInfo method = FindMessage(target.GetType(), name);
			if (method == null)
			{
				return null;
			}
			return Invoke(method, target, null);
		}

		private static object Invoke(MethodInfo method, Object target, object[] arguments)
		{
			try
			{
				return method.Invoke(target, arguments);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e, target);
				return null;
			}
		}

		internal static void SendScriptableMessage(ScriptableObject target, string name)
		{
			CallMessage(target, name);
		}

		internal static void SendMessageWithValue(MonoBehaviour behaviour, string methodName, object value)
		{
			for (Type current = behaviour.GetType(); current != null && !IsEngineBase(current); current = current.BaseType)
			{
				foreach (MethodInfo method in current.GetMethods(InstanceMembers))
				{
					if (method.Name != methodName || method.IsGenericMethodDefinition)
					{
						continue;
					}
					ParameterInfo[] parameters = method.GetParameters();
					if (parameters.Length == 0)
					{
						Invoke(method, behaviour, null);
						return;
					}
					if (parameters.Length == 1 && (value == null ? !parameters[0].ParameterType.IsValueType : parameters[0].ParameterType.IsInstanceOfType(value)))
					{
						Invoke(method, behaviour, new object[] { value });
						return;
					}
				}
			}
		}

		internal static IEnumerator InvokeForEnumerator(MonoBehaviour behaviour, string methodName, object value)
		{
			for (Type current = behaviour.GetType(); current != null && !IsEngineBase(current); current = current.BaseType)
			{
				foreach (MethodInfo method in current.GetMethods(InstanceMembers))
				{
					if (method.Name != methodName || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
					{
						continue;
					}
					ParameterInfo[] parameters = method.GetParameters();
					if (parameters.Length == 0)
					{
						return (IEnumerator)Invoke(method, behaviour, null);
					}
					if (parameters.Length == 1)
					{
						return (IEnumerator)Invoke(method, behaviour, new object[] { value });
					}
				}
			}
			Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
			return null;
		}

		internal static Component AddComponent(GameObject gameObject, Type componentType, bool sendMessages)
		{
			if (gameObject == null || componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract || componentType.IsInterface)
			{
				Debug.LogError("AddComponent: cannot add '" + componentType + "'");
				return null;
			}
			if (typeof(Transform).IsAssignableFrom(componentType))
			{
				if (componentType.IsInstanceOfType(gameObject.transformComponent))
				{
					return gameObject.transformComponent;
				}
				return ReplaceTransform(gameObject, componentType);
			}
			// DisallowMultipleComponent is not checked, so a second copy of such a component is
			// added where Unity refuses it.
			foreach (RequireComponent required in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type requiredType in new[] { required.m_Type0, required.m_Type1, required.m_Type2 })
				{
					if (requiredType != null && !requiredType.IsAssignableFrom(componentType) && gameObject.GetComponent(requiredType) == null && !requiredType.IsAbstract)
					{
						AddComponent(gameObject, requiredType, sendMessages);
					}
				}
			}
			Component component = (Component)RuntimeHelpers.GetUninitializedObject(componentType);
			component.gameObjectValue = gameObject;
			ConstructorInfo constructor = componentType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (constructor != null)
			{
				constructor.Invoke(component, null);
			}
			component.gameObjectValue = gameObject;
			gameObject.components.Add(component);
			if (component is MonoBehaviour behaviour)
			{
				behaviours.Add(behaviour);
				if (sendMessages && !gameObject.isAsset && gameObject.activeInHierarchy)
				{
					Awaken(behaviour);
				}
			}
			return component;
		}

		private static Transform ReplaceTransform(GameObject gameObject, Type transformType)
		{
			Transform old = gameObject.transformComponent;
			Transform created = (Transform)Activator.CreateInstance(transformType, true);
			created.gameObjectValue = gameObject;
			created.CopyLocalFrom(old);
			created.parentTransform = old.parentTransform;
			if (old.parentTransform != null)
			{
				int index = old.parentTransform.children.IndexOf(old);
				old.parentTransform.children[index] = created;
			}
			foreach (Transform child in old.children)
			{
				child.parentTransform = created;
				created.children.Add(child);
			}
			old.children.Clear();
			int componentIndex = gameObject.components.IndexOf(old);
			gameObject.components[componentIndex] = created;
			gameObject.transformComponent = created;
			old.isDestroyed = true;
			return created;
		}

		private static void Awaken(MonoBehaviour behaviour)
		{
			if (!behaviour.awoken)
			{
				behaviour.awoken = true;
				CallMessage(behaviour, "Awake");
			}
			if (behaviour.enabledValue && !behaviour.onEnableSent && !behaviour.isDestroyed && behaviour.gameObjectValue.activeInHierarchy)
			{
				SendOnEnable(behaviour);
			}
		}

		private static void SendOnEnable(MonoBehaviour behaviour)
		{
			behaviour.onEnableSent = true;
			if (!behaviour.started && !behaviour.startPending)
			{
				behaviour.startPending = true;
				pendingStart.Add(behaviour);
			}
			CallMessage(behaviour, "OnEnable");
		}

		private static void SendOnDisable(MonoBehaviour behaviour)
		{
			if (!behaviour.onEnableSent)
			{
				return;
			}
			behaviour.onEnableSent = false;
			CallMessage(behaviour, "OnDisable");
		}

		internal static void EnabledChanged(Behaviour behaviour)
		{
			if (!(behaviour is MonoBehaviour mono) || mono.gameObjectValue == null || mono.gameObjectValue.isAsset || mono.isDestroyed)
			{
				return;
			}
			if (!mono.gameObjectValue.activeInHierarchy || !mono.awoken)
			{
				return;
			}
			if (mono.enabledValue && !mono.onEnableSent)
			{
				SendOnEnable(mono);
			}
			else if (!mono.enabledValue && mono.onEnableSent)
			{
				SendOnDisable(mono);
			}
		}

		private static void CollectHierarchy(GameObject gameObject, List<GameObject> result)
		{
			result.Add(gameObject);
			foreach (Transform child in gameObject.transformComponent.children)
			{
				CollectHierarchy(child.gameObjectValue, result);
			}
		}

		internal static void ChangeActive(GameObject gameObject, Action change)
		{
			List<GameObject> hierarchy = new List<GameObject>();
			CollectHierarchy(gameObject, hierarchy);
			bool[] before = new bool[hierarchy.Count];
			for (int i = 0; i < hierarchy.Count; i++)
			{
				before[i] = hierarchy[i].activeInHierarchy;
			}
			change();
			for (int i = 0; i < hierarchy.Count; i++)
			{
				GameObject current = hierarchy[i];
				if (current.isAsset || current.isDestroyed)
				{
					continue;
				}
				bool after = current.activeInHierarchy;
				if (before[i] && !after)
				{
					foreach (Component component in current.components.ToArray())
					{
						if (component is MonoBehaviour behaviour && !behaviour.isDestroyed)
						{
							SendOnDisable(behaviour);
							StopCoroutines(behaviour, c => true);
						}
					}
				}
				else if (!before[i] && after)
				{
					foreach (Component component in current.components.ToArray())
					{
						if (component is MonoBehaviour behaviour && !behaviour.isDestroyed && current.activeInHierarchy)
						{
							Awaken(behaviour);
						}
					}
				}
			}
		}

		internal static void ActivateNew(GameObject gameObject)
		{
			List<GameObject> hierarchy = new List<GameObject>();
			CollectHierarchy(gameObject, hierarchy);
			foreach (GameObject current in hierarchy)
			{
				if (current.isAsset || current.isDestroyed || !current.activeInHierarchy)
				{
					continue;
				}
				foreach (Component component in current.components.ToArray())
				{
					if (component is MonoBehaviour behaviour && !behaviour.isDestroyed && current.activeInHierarchy)
					{
						Awaken(behaviour);
					}
				}
			}
		}

		internal static void Destroy(Object target, float delay)
		{
			if (target == null)
			{
				return;
			}
			if (delay > 0f)
			{
				timedDestroy.Add(new KeyValuePair<Object, float>(target, Time.time + delay));
			}
			else if (!pendingDestroy.Contains(target))
			{
				pendingDestroy.Add(target);
			}
		}

		internal static void ProcessDestroyQueue()
		{
			for (int i = timedDestroy.Count - 1; i >= 0; i--)
			{
				if (timedDestroy[i].Value <= Time.time)
				{
					pendingDestroy.Add(timedDestroy[i].Key);
					timedDestroy.RemoveAt(i);
				}
			}
			while (pendingDestroy.Count > 0)
			{
				Object[] batch = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (Object target in batch)
				{
					DestroyImmediate(target);
				}
			}
			if (behavioursDirty)
			{
				behaviours.RemoveAll(b => b.isDestroyed);
				behavioursDirty = false;
			}
		}

		internal static void DestroyImmediate(Object target)
		{
			if (target == null)
			{
				return;
			}
			if (target is GameObject gameObject)
			{
				DestroyGameObject(gameObject);
			}
			else if (target is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			}
			else if (target is Component component)
			{
				if (component is MonoBehaviour behaviour)
				{
					if (behaviour.gameObjectValue.activeInHierarchy)
					{
						SendOnDisable(behaviour);
					}
					DestroyBehaviour(behaviour);
				}
				component.isDestroyed = true;
				component.gameObjectValue.components.Remove(component);
			}
			else if (target is ScriptableObject scriptable)
			{
				CallMessage(scriptable, "OnDisable");
				CallMessage(scriptable, "OnDestroy");
				scriptable.isDestroyed = true;
			}
			else
			{
				target.isDestroyed = true;
			}
		}

		private static void DestroyBehaviour(MonoBehaviour behaviour)
		{
			StopCoroutines(behaviour, c => true);
			CancelInvoke(behaviour, null);
			if (behaviour.awoken && !behaviour.isDestroyed)
			{
				CallMessage(behaviour, "OnDestroy");
			}
			behaviour.isDestroyed = true;
			behavioursDirty = true;
		}

		private static void DestroyGameObject(GameObject gameObject)
		{
			if (gameObject.isDestroyed)
			{
				return;
			}
			List<GameObject> hierarchy = new List<GameObject>();
			CollectHierarchy(gameObject, hierarchy);
			foreach (GameObject current in hierarchy)
			{
				if (!current.isAsset && current.activeInHierarchy)
				{
					foreach (Component component in current.components.ToArray())
					{
						if (component is MonoBehaviour behaviour && !behaviour.isDestroyed)
						{
							SendOnDisable(behaviour);
						}
					}
				}
			}
			foreach (GameObject current in hierarchy)
			{
				foreach (Component component in current.components.ToArray())
				{
					if (component is MonoBehaviour behaviour)
					{
						DestroyBehaviour(behaviour);
					}
					component.isDestroyed = true;
				}
			}
			gameObject.transformComponent.DetachQuietly();
			foreach (GameObject current in hierarchy)
			{
				current.isDestroyed = true;
			}
		}

		internal static void RunPendingStarts()
		{
			while (pendingStart.Count > 0)
			{
				MonoBehaviour[] batch = pendingStart.ToArray();
				pendingStart.Clear();
				foreach (MonoBehaviour behaviour in batch)
				{
					behaviour.startPending = false;
					if (behaviour.started || behaviour.isDestroyed || !behaviour.isActiveAndEnabled)
					{
						continue;
					}
					behaviour.started = true;
					object result = CallMessage(behaviour, "Start");
					if (result is IEnumerator routine)
					{
						StartCoroutine(behaviour, routine, "Start");
					}
				}
			}
		}

		internal static void RunMessage(string name)
		{
			MonoBehaviour[] snapshot = behaviours.ToArray();
			foreach (MonoBehaviour behaviour in snapshot)
			{
				if (!behaviour.started || behaviour.isDestroyed || !behaviour.isActiveAndEnabled)
				{
					continue;
				}
				MethodInfo method = FindMessage(behaviour.GetType(), name);
				if (method != null)
				{
					Invoke(method, behaviour, null);
				}
			}
		}

		internal static void SendToAll(string name)
		{
			MonoBehaviour[] snapshot = behaviours.ToArray();
			foreach (MonoBehaviour behaviour in snapshot)
			{
				if (behaviour.isDestroyed || behaviour.gameObjectValue.isAsset || !behaviour.awoken)
				{
					continue;
				}
				MethodInfo method = FindMessage(behaviour.GetType(), name);
				if (method != null)
				{
					Invoke(method, behaviour, null);
				}
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null)
			{
				Debug.LogError("Coroutine couldn't be started: the routine is null.");
				return null;
			}
			if (owner.gameObjectValue == null || owner.isDestroyed || !owner.gameObjectValue.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine coroutine = new Coroutine(owner, routine, methodName);
			coroutines.Add(coroutine);
			Step(coroutine);
			return coroutine;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine coroutine in coroutines.ToArray())
			{
				if (coroutine.owner == (object)owner && !coroutine.finished && match(coroutine))
				{
					coroutine.finished = true;
					coroutines.Remove(coroutine);
				}
			}
		}

		private static void Step(Coroutine coroutine)
		{
			coroutine.waitingFor = null;
			coroutine.endOfFrame = false;
			coroutine.lastStepFrame = Time.frameCount;
			while (!coroutine.finished)
			{
				if (coroutine.stack.Count == 0)
				{
					coroutine.finished = true;
					coroutines.Remove(coroutine);
					foreach (Coroutine waiting in coroutines.ToArray())
					{
						if (waiting.waitingFor == coroutine && !waiting.finished)
						{
							Step(waiting);
						}
					}
					return;
				}
				IEnumerator top = coroutine.stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e, coroutine.owner);
					coroutine.finished = true;
					coroutines.Remove(coroutine);
					return;
				}
				if (coroutine.finished)
				{
					return;
				}
				if (!moved)
				{
					coroutine.stack.Pop();
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator nested)
				{
					coroutine.stack.Push(nested);
					continue;
				}
				if (current is Coroutine other)
				{
					if (other.finished)
					{
						continue;
					}
					coroutine.waitingFor = other;
					return;
				}
				if (current is WaitForSeconds wait)
				{
					coroutine.waitingFor = wait;
					coroutine.resumeTime = Time.time + wait.seconds;
					return;
				}
				if (current is WaitForEndOfFrame)
				{
					coroutine.endOfFrame = true;
					coroutine.waitingFor = current;
					return;
				}
				// Every other yielded value, WaitForFixedUpdate included, is waited out only by
				// the frame check in RunCoroutines, unlike Unity, which resumes WaitForFixedUpdate
				// after a physics step.
				coroutine.waitingFor = current;
				return;
			}
		}

		internal static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine coroutine in coroutines.ToArray())
			{
				if (coroutine.finished)
				{
					continue;
				}
				MonoBehaviour owner = coroutine.owner;
				if (owner.isDestroyed || owner.gameObjectValue == null || !owner.gameObjectValue.activeInHierarchy)
				{
					coroutine.finished = true;
					coroutines.Remove(coroutine);
					continue;
				}
				if (coroutine.endOfFrame != endOfFrame)
				{
					continue;
				}
				if (!endOfFrame && coroutine.lastStepFrame == Time.frameCount)
				{
					continue;
				}
				object waiting = coroutine.waitingFor;
				if (waiting is Coroutine other && !other.finished)
				{
					continue;
				}
				if (waiting is WaitForSeconds && Time.time < coroutine.resumeTime)
				{
					continue;
				}
				if (waiting is AsyncOperation operation && !operation.isDone)
				{
					continue;
				}
				Step(coroutine);
			}
		}

		internal static void ScheduleInvoke(MonoBehaviour owner, string methodName, float time, float repeatRate)
		{
			invokes.Add(new InvokeEntry { owner = owner, methodName = methodName, time = Time.time + time, repeatRate = repeatRate });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string methodName)
		{
			invokes.RemoveAll(e => e.owner == (object)owner && (methodName == null || e.methodName == methodName));
		}

		internal static bool IsInvoking(MonoBehaviour owner, string methodName)
		{
			return invokes.Exists(e => e.owner == (object)owner && (methodName == null || e.methodName == methodName));
		}

		internal static void RunInvokes()
		{
			foreach (InvokeEntry entry in invokes.ToArray())
			{
				if (entry.time > Time.time || !invokes.Contains(entry))
				{
					continue;
				}
				if (entry.repeatRate > 0f)
				{
					entry.time += entry.repeatRate;
				}
				else
				{
					invokes.Remove(entry);
				}
				if (!entry.owner.isDestroyed && entry.owner.isActiveAndEnabled)
				{
					CallMessage(entry.owner, entry.methodName);
				}
			}
		}

		private static void CollectAll(GameObject gameObject, bool includeInactive, List<GameObject> result)
		{
			if (gameObject.isDestroyed || (!includeInactive && !gameObject.activeInHierarchy))
			{
				return;
			}
			result.Add(gameObject);
			foreach (Transform child in gameObject.transformComponent.children)
			{
				CollectAll(child.gameObjectValue, includeInactive, result);
			}
		}

		internal static List<GameObject> AllGameObjects(bool includeInactive)
		{
			List<GameObject> result = new List<GameObject>();
			foreach (GameObject root in roots.ToArray())
			{
				CollectAll(root, includeInactive, result);
			}
			return result;
		}

		internal static List<Object> FindObjects(Type type, bool includeInactive)
		{
			List<Object> result = new List<Object>();
			foreach (GameObject gameObject in AllGameObjects(includeInactive))
			{
				if (type.IsInstanceOfType(gameObject))
				{
					result.Add(gameObject);
					continue;
				}
				foreach (Component component in gameObject.components)
				{
					if (!component.isDestroyed && type.IsInstanceOfType(component))
					{
						result.Add(component);
					}
				}
			}
			return result;
		}

		internal static Object FindObjectOfType(Type type, bool includeInactive)
		{
			List<Object> found = FindObjects(type, includeInactive);
			return found.Count > 0 ? found[0] : null;
		}

		internal static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
		{
			List<Object> found = FindObjects(typeof(T), includeInactive);
			T[] result = new T[found.Count];
			for (int i = 0; i < found.Count; i++)
			{
				result[i] = (T)found[i];
			}
			return result;
		}

		internal static GameObject FindGameObject(string name)
		{
			if (name == null)
			{
				return null;
			}
			if (name.Contains("/"))
			{
				string trimmed = name.TrimStart('/');
				int slash = trimmed.IndexOf('/');
				string rootName = slash < 0 ? trimmed : trimmed.Substring(0, slash);
				foreach (GameObject root in roots)
				{
					if (root.name == rootName && root.activeInHierarchy)
					{
						if (slash < 0)
						{
							return root;
						}
						Transform found = root.transformComponent.Find(trimmed.Substring(slash + 1));
						if (found != null && found.gameObjectValue.activeInHierarchy)
						{
							return found.gameObjectValue;
						}
					}
				}
				return null;
			}
			foreach (GameObject gameObject in AllGameObjects(false))
			{
				if (gameObject.name == name)
				{
					return gameObject;
				}
			}
			return null;
		}

		internal static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject gameObject in AllGameObjects(false))
			{
				if (gameObject.tag == tag)
				{
					return gameObject;
				}
			}
			return null;
		}

		internal static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return AllGameObjects(false).FindAll(g => g.tag == tag).ToArray();
		}

		private static FieldInfo[] InstanceFields(Type type)
		{
			lock (fieldCache)
			{
				if (fieldCache.TryGetValue(type, out FieldInfo[] fields))
				{
					return fields;
				}
				List<FieldInfo> list = new List<FieldInfo>();
				for (Type current = type; current != null && !IsEngineBase(current); current = current.BaseType)
				{
					foreach (FieldInfo field in current.GetFields(InstanceMembers))
					{
						if (!field.IsLiteral)
						{
							list.Add(field);
						}
					}
				}
				fields = list.ToArray();
				fieldCache[type] = fields;
				return fields;
			}
		}

		internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
		{
			if (original == null)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject sourceObject = original as GameObject ?? (original as Component)?.gameObjectValue;
			if (sourceObject == null)
			{
				Object copy = original.CloneObject();
				copy.name = original.name + "(Clone)";
				if (copy is ScriptableObject scriptable)
				{
					CallMessage(scriptable, "Awake");
					CallMessage(scriptable, "OnEnable");
				}
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<GameObject> created = new List<GameObject>();
			GameObject clone = CloneHierarchy(sourceObject, map, created);
			clone.name = sourceObject.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Key is Component sourceComponent && !(sourceComponent is Transform))
				{
					CopyFields(sourceComponent, pair.Value, map);
					if (sourceComponent is Behaviour sourceBehaviour)
					{
						((Behaviour)pair.Value).enabledValue = sourceBehaviour.enabledValue;
					}
				}
			}
			foreach (GameObject gameObject in created)
			{
				gameObject.isAsset = false;
			}
			if (parent != null)
			{
				// worldPositionStays is ignored: the clone keeps its local values under the new
				// parent, whereas Unity with true keeps the world position.
				clone.transformComponent.parentTransform = parent;
				parent.children.Add(clone.transformComponent);
			}
			else
			{
				AddRoot(clone);
			}
			if (position.HasValue)
			{
				clone.transformComponent.position = position.Value;
			}
			if (rotation.HasValue)
			{
				clone.transformComponent.rotation = rotation.Value;
			}
			ActivateNew(clone);
			if (original is Component component)
			{
				return map[component];
			}
			return clone;
		}

		private static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map, List<GameObject> created)
		{
			GameObject clone = new GameObject(source.name, source.transformComponent.GetType(), true);
			clone.isPlaceholder = source.isPlaceholder;
			created.Add(clone);
			clone.activeSelfValue = source.activeSelfValue;
			clone.layer = source.layer;
			clone.tag = source.tag;
			clone.transformComponent.CopyLocalFrom(source.transformComponent);
			map[source] = clone;
			map[source.transformComponent] = clone.transformComponent;
			foreach (Component component in source.components)
			{
				if (component is Transform || component.isDestroyed)
				{
					continue;
				}
				Component copy = AddComponent(clone, component.GetType(), false);
				if (copy != null)
				{
					map[component] = copy;
				}
			}
			foreach (Transform child in source.transformComponent.children)
			{
				GameObject childClone = CloneHierarchy(child.gameObjectValue, map, created);
				childClone.transformComponent.parentTransform = clone.transformComponent;
				clone.transformComponent.children.Add(childClone.transformComponent);
			}
			return clone;
		}

		private static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		private static void CopyFields(object source, object target, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo field in InstanceFields(source.GetType()))
			{
				if (IsSerialized(field))
				{
					field.SetValue(target, CopyValue(field.GetValue(source), map, 0));
				}
			}
		}

		private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value == null)
			{
				return null;
			}
			if (value is Object reference)
			{
				return map.TryGetValue(reference, out Object mapped) ? mapped : reference;
			}
			Type type = value.GetType();
			if (type.IsPrimitive || type.IsEnum || value is string || depth > 8)
			{
				return value;
			}
			if (value is Array array)
			{
				Array copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++)
				{
					copy.SetValue(CopyValue(copy.GetValue(i), map, depth + 1), i);
				}
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				System.Collections.IList list = (System.Collections.IList)Activator.CreateInstance(type);
				foreach (object item in (System.Collections.IList)value)
				{
					list.Add(CopyValue(item, map, depth + 1));
				}
				return list;
			}
			// Values Unity does not serialize, such as a public Dictionary, are handed over by
			// reference here, so clone and source share one instance, whereas a Unity clone keeps
			// its own initial value.
			if (type.IsValueType || !type.IsDefined(typeof(SerializableAttribute), false) || (type.Namespace ?? string.Empty).StartsWith("System", StringComparison.Ordinal))
			{
				return value;
			}
			object clone = memberwiseClone.Invoke(value, null);
			foreach (FieldInfo field in InstanceFields(type))
			{
				if (IsSerialized(field))
				{
					field.SetValue(clone, CopyValue(field.GetValue(value), map, depth + 1));
				}
			}
			return clone;
		}

		internal static Object CreatePlaceholder(Type type, string path)
		{
			string name = path ?? string.Empty;
			int slash = name.LastIndexOf('/');
			if (slash >= 0)
			{
				name = name.Substring(slash + 1);
			}
			if (type == null || type == typeof(Object) || type == typeof(GameObject))
			{
				GameObject placeholder = new GameObject(name, typeof(RectTransform), true);
				placeholder.isPlaceholder = true;
				return placeholder;
			}
			if (typeof(Component).IsAssignableFrom(type))
			{
				if (type.IsAbstract || type.IsInterface)
				{
					return null;
				}
				GameObject holder = new GameObject(name, typeof(RectTransform), true);
				if (typeof(Transform).IsAssignableFrom(type))
				{
					return holder.transformComponent;
				}
				Component component = AddComponent(holder, type, false);
				FillSerializedFields(component, holder, 1, new List<Type> { type });
				return component;
			}
			Object asset = CreateBlankAsset(type);
			if (asset != null)
			{
				asset.name = name;
				FillSerializedFields(asset, null, 1, new List<Type> { type });
			}
			return asset;
		}

		internal static Component AddPlaceholderComponent(GameObject gameObject, Type type)
		{
			if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface || typeof(Transform).IsAssignableFrom(type))
			{
				return null;
			}
			Component component = AddComponent(gameObject, type, false);
			if (component == null)
			{
				return null;
			}
			FillSerializedFields(component, gameObject, 1, new List<Type> { type });
			if (!gameObject.isAsset)
			{
				List<GameObject> hierarchy = new List<GameObject>();
				CollectHierarchy(gameObject, hierarchy);
				foreach (GameObject part in hierarchy)
				{
					part.isAsset = false;
				}
				if (gameObject.activeInHierarchy)
				{
					if (component is MonoBehaviour behaviour)
					{
						Awaken(behaviour);
					}
					ActivateNew(gameObject);
				}
			}
			return component;
		}

		private static Object CreateBlankAsset(Type type)
		{
			if (type.IsAbstract || type.IsInterface)
			{
				return null;
			}
			ConstructorInfo constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (constructor == null)
			{
				return null;
			}
			Object created;
			try
			{
				created = (Object)constructor.Invoke(null);
			}
			catch (TargetInvocationException)
			{
				return null;
			}
			if (created is ScriptableObject scriptable)
			{
				CallMessage(scriptable, "Awake");
				CallMessage(scriptable, "OnEnable");
			}
			return created;
		}

		private static bool IsSerialized(FieldInfo field)
		{
			if (field.IsStatic || field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false))
			{
				return false;
			}
			return field.IsPublic || field.IsDefined(typeof(SerializeField), true);
		}

		private static Type BlankConcreteType(Type abstractType)
		{
			if (abstractType.Assembly != typeof(Engine).Assembly)
			{
				return null;
			}
			Type concrete = abstractType.Assembly.GetType(abstractType.FullName.Replace("Abstract", string.Empty));
			return concrete != null && !concrete.IsAbstract && abstractType.IsAssignableFrom(concrete) ? concrete : null;
		}

		private static bool IsSerializedClass(Type type)
		{
			return type.IsClass && !typeof(Delegate).IsAssignableFrom(type) && type.IsDefined(typeof(SerializableAttribute), false) && !type.IsGenericType && !(type.Namespace ?? string.Empty).StartsWith("System", StringComparison.Ordinal);
		}

		private static string ChildName(FieldInfo field)
		{
			string name = field.Name;
			if (name.StartsWith("m_", StringComparison.Ordinal))
			{
				name = name.Substring(2);
			}
			return name.TrimStart('_');
		}

		private static void FillSerializedFields(object target, GameObject owner, int depth, List<Type> chain)
		{
			foreach (FieldInfo field in InstanceFields(target.GetType()))
			{
				if (!IsSerialized(field))
				{
					continue;
				}
				Type fieldType = field.FieldType;
				object value = field.GetValue(target);
				if (value != null && !(value is Object existing && existing == null))
				{
					if (!fieldType.IsValueType && !(value is Object) && IsSerializedClass(value.GetType()) && depth <= PlaceholderDepth && !chain.Contains(fieldType))
					{
						chain.Add(fieldType);
						FillSerializedFields(value, owner, depth + 1, chain);
						chain.RemoveAt(chain.Count - 1);
					}
					else if (fieldType.IsValueType && !fieldType.IsPrimitive && !fieldType.IsEnum && fieldType.IsDefined(typeof(SerializableAttribute), false) && !(fieldType.Namespace ?? string.Empty).StartsWith("System", StringComparison.Ordinal) && depth <= PlaceholderDepth && !chain.Contains(fieldType))
					{
						chain.Add(fieldType);
						FillSerializedFields(value, owner, depth + 1, chain);
						chain.RemoveAt(chain.Count - 1);
						field.SetValue(target, value);
					}
					continue;
				}
				object filled = null;
				if (fieldType == typeof(string))
				{
					filled = string.Empty;
				}
				else if (fieldType == typeof(Cyrotor.UI.PrefabReference))
				{
					filled = new Cyrotor.UI.PrefabReference(new Cyrotor.Framework.Guid(System.Guid.NewGuid()), (GameObject)CreatePlaceholder(typeof(GameObject), ChildName(field)));
				}
				else if (fieldType.IsArray)
				{
					filled = Array.CreateInstance(fieldType.GetElementType(), 0);
				}
				else if (fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(List<>))
				{
					filled = Activator.CreateInstance(fieldType);
				}
				else if (depth > PlaceholderDepth || chain.Contains(fieldType))
				{
					continue;
				}
				else if (fieldType == typeof(GameObject) && IsPrefabField(field))
				{
					filled = CreatePlaceholder(typeof(GameObject), ChildName(field));
				}
				else if (fieldType == typeof(GameObject) && owner != null)
				{
					GameObject child = new GameObject(ChildName(field), typeof(RectTransform), true);
					AttachQuietly(child, owner);
					filled = child;
				}
				else if (typeof(Component).IsAssignableFrom(fieldType) && (owner != null || IsPrefabField(field)))
				{
					if (fieldType.IsAbstract && fieldType != typeof(Component))
					{
						fieldType = BlankConcreteType(fieldType);
						if (fieldType == null)
						{
							continue;
						}
					}
					GameObject child = new GameObject(ChildName(field), typeof(RectTransform), true);
					if (!IsPrefabField(field))
					{
						AttachQuietly(child, owner);
					}
					if (typeof(Transform).IsAssignableFrom(fieldType) || fieldType == typeof(Component))
					{
						filled = child.transformComponent;
					}
					else
					{
						Component component = AddComponent(child, fieldType, false);
						chain.Add(fieldType);
						FillSerializedFields(component, child, depth + 1, chain);
						chain.RemoveAt(chain.Count - 1);
						filled = component;
					}
				}
				else if (typeof(ScriptableObject).IsAssignableFrom(fieldType))
				{
					Object asset = CreateBlankAsset(fieldType);
					if (asset != null)
					{
						chain.Add(fieldType);
						FillSerializedFields(asset, null, depth + 1, chain);
						chain.RemoveAt(chain.Count - 1);
					}
					filled = asset;
				}
				else if (typeof(Object).IsAssignableFrom(fieldType) && !typeof(Component).IsAssignableFrom(fieldType) && fieldType != typeof(GameObject))
				{
					filled = CreateBlankAsset(fieldType);
				}
				else if (!fieldType.IsAbstract && IsSerializedClass(fieldType))
				{
					ConstructorInfo constructor = fieldType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
					if (constructor == null)
					{
						continue;
					}
					try
					{
						filled = constructor.Invoke(null);
					}
					catch (TargetInvocationException)
					{
						continue;
					}
					chain.Add(fieldType);
					FillSerializedFields(filled, owner, depth + 1, chain);
					chain.RemoveAt(chain.Count - 1);
				}
				if (filled != null)
				{
					field.SetValue(target, filled);
				}
			}
		}

		private static bool IsPrefabField(FieldInfo field)
		{
			return field.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
		}

		private static void AttachQuietly(GameObject child, GameObject owner)
		{
			child.transformComponent.parentTransform = owner.transformComponent;
			owner.transformComponent.children.Add(child.transformComponent);
		}
	}
}

// Stand-in for the engine's ScriptableObject.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(string className)
		{
			foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				foreach (Type type in Engine.SafeTypes(assembly))
				{
					if (type.Name == className && typeof(ScriptableObject).IsAssignableFrom(type))
					{
						return CreateInstance(type);
					}
				}
			}
			// A name with no match gives null silently here, while Unity gives null but logs a
			// warning.
			return null;
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject created = (ScriptableObject)Activator.CreateInstance(type, true);
			Engine.SendScriptableMessage(created, "Awake");
			Engine.SendScriptableMessage(created, "OnEnable");
			return created;
		}

		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}
	}
}

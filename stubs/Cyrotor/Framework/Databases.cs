// Stand-in for the framework's database registry.
using System;
using System.Collections.Generic;

namespace Cyrotor.Framework
{
	public static class Databases
	{
		private static readonly Dictionary<Type, object> databases = new Dictionary<Type, object>();

		private static readonly List<Dictionary<Type, object>> revisions = new List<Dictionary<Type, object>>();

		public static event Action<string, Type[]> LoadingOfTypesFromAssetBundle;

		public static event Action<string, Type, UnityEngine.Object[]> LoadingOfTypeFromAssetBundle;

		public static int CurrentRevision
		{
			get
			{
				return Databases.revisions.Count;
			}
		}

		public static IDatabase<T> GetDatabase<T>(bool throwExceptionIfNotBounded = true) where T : class, IDatatableElement
		{
			lock (Databases.databases)
			{
				if (!Databases.databases.TryGetValue(typeof(T), out object database))
				{
					database = new Database<T>();
					Databases.databases.Add(typeof(T), database);
				}
				return (IDatabase<T>)database;
			}
		}

		public static IDatabase<T> GetDatabase<T>(bool isReadOnly, bool throwExceptionIfNotBounded = true) where T : class, IDatatableElement
		{
			return Databases.GetDatabase<T>(throwExceptionIfNotBounded);
		}

		public static IDatabase<T> GetDatabase<T>(string name, bool throwExceptionIfNotBounded = true) where T : class, IDatatableElement
		{
			return Databases.GetDatabase<T>(throwExceptionIfNotBounded);
		}

		public static void Commit()
		{
			lock (Databases.databases)
			{
				var snapshot = new Dictionary<Type, object>();
				foreach (KeyValuePair<Type, object> pair in Databases.databases)
				{
					snapshot.Add(pair.Key, Databases.Copy(pair.Value));
				}
				Databases.revisions.Add(snapshot);
			}
		}

		public static void RollbackTo(int revision)
		{
			lock (Databases.databases)
			{
				if (revision <= 0 || revision > Databases.revisions.Count)
				{
					return;
				}
				Dictionary<Type, object> snapshot = Databases.revisions[revision - 1];
				Databases.databases.Clear();
				foreach (KeyValuePair<Type, object> pair in snapshot)
				{
					Databases.databases.Add(pair.Key, Databases.Copy(pair.Value));
				}
				Databases.revisions.RemoveRange(revision, Databases.revisions.Count - revision);
			}
		}

		public static void NotifyLoadingFromAssetBundle(string assetBundleName, Type type, UnityEngine.Object[] objects)
		{
			Databases.LoadingOfTypesFromAssetBundle?.Invoke(assetBundleName, new Type[] { type });
			Databases.LoadingOfTypeFromAssetBundle?.Invoke(assetBundleName, type, objects);
		}

		public static void Clear()
		{
			lock (Databases.databases)
			{
				Databases.databases.Clear();
				Databases.revisions.Clear();
			}
		}

		private static object Copy(object database)
		{
			Type type = database.GetType();
			object copy = Activator.CreateInstance(type);
			System.Reflection.MethodInfo add = type.GetMethod("Add");
			foreach (object element in (System.Collections.IEnumerable)database)
			{
				add.Invoke(copy, new object[] { element });
			}
			return copy;
		}
	}
}

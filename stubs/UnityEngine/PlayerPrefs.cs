// Stand-in for the engine's PlayerPrefs: values are kept in memory.
using System.Collections.Generic;

namespace UnityEngine
{
	public class PlayerPrefs
	{
		private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public static void SetInt(string key, int value) => values[key] = value;
		public static int GetInt(string key) => GetInt(key, 0);
		public static int GetInt(string key, int defaultValue) => values.TryGetValue(key, out object value) && value is int typed ? typed : defaultValue;
		public static void SetFloat(string key, float value) => values[key] = value;
		public static float GetFloat(string key) => GetFloat(key, 0f);
		public static float GetFloat(string key, float defaultValue) => values.TryGetValue(key, out object value) && value is float typed ? typed : defaultValue;
		public static void SetString(string key, string value) => values[key] = value;
		public static string GetString(string key) => GetString(key, string.Empty);
		public static string GetString(string key, string defaultValue) => values.TryGetValue(key, out object value) && value is string typed ? typed : defaultValue;
		public static bool HasKey(string key) => values.ContainsKey(key);
		public static void DeleteKey(string key) => values.Remove(key);
		public static void DeleteAll() => values.Clear();

		/// <summary>
		/// Does nothing, so values are lost when the process ends, unlike Unity, which writes them
		/// to persistent storage.
		/// </summary>
		public static void Save()
		{
		}
	}
}

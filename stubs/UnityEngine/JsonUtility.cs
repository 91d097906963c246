// Stand-in for the engine's JsonUtility.
using System;
using System.Globalization;

namespace UnityEngine
{
	public static class JsonUtility
	{
		public static string ToJson(object obj)
		{
			return ToJson(obj, false);
		}

		public static string ToJson(object obj, bool prettyPrint)
		{
			// Serializes through Newtonsoft, which also writes public properties; Unity's
			// JsonUtility writes only serializable fields.
			return obj == null ? string.Empty : Newtonsoft.Json.JsonConvert.SerializeObject(obj, prettyPrint ? Newtonsoft.Json.Formatting.Indented : Newtonsoft.Json.Formatting.None);
		}

		public static T FromJson<T>(string json)
		{
			return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json);
		}

		public static object FromJson(string json, Type type)
		{
			return Newtonsoft.Json.JsonConvert.DeserializeObject(json, type);
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			Newtonsoft.Json.JsonConvert.PopulateObject(json, objectToOverwrite);
		}
	}
}

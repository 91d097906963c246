// Stand-in for the engine's Shader.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		private static readonly Dictionary<string, int> propertyIds = new Dictionary<string, int>();
		private static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
		private static readonly HashSet<string> globalKeywords = new HashSet<string>();
		private static readonly PropertyStore globals = new PropertyStore();

		private Shader()
		{
		}

		/// <summary>
		/// Always true and 2000 whatever the shader; Unity reports the actual shader's support and
		/// queue.
		/// </summary>
		public bool isSupported => true;
		public int maximumLOD { get; set; }
		public int renderQueue => 2000;
		public static int globalMaximumLOD { get; set; }

		/// <summary>
		/// Any name yields a shader, created once and cached, so this never returns the null Unity
		/// gives for an unknown shader; a null name shares the empty-string entry.
		/// </summary>
		public static Shader Find(string name)
		{
			lock (shaders)
			{
				if (!shaders.TryGetValue(name ?? string.Empty, out Shader shader))
				{
					shader = new Shader { name = name };
					shaders[name ?? string.Empty] = shader;
				}
				return shader;
			}
		}

		/// <summary>
		/// IDs count up from 1 in order of first request: the first new name gets 1, the next 2,
		/// and a null name shares the empty string's ID.
		/// </summary>
		public static int PropertyToID(string name)
		{
			lock (propertyIds)
			{
				if (!propertyIds.TryGetValue(name ?? string.Empty, out int id))
				{
					id = propertyIds.Count + 1;
					propertyIds[name ?? string.Empty] = id;
				}
				return id;
			}
		}

		public static void EnableKeyword(string keyword)
		{
			globalKeywords.Add(keyword);
		}

		public static void DisableKeyword(string keyword)
		{
			globalKeywords.Remove(keyword);
		}

		public static bool IsKeywordEnabled(string keyword)
		{
			return globalKeywords.Contains(keyword);
		}

		public static void SetGlobalFloat(string name, float value) => globals.Set(PropertyToID(name), value);
		public static void SetGlobalFloat(int nameID, float value) => globals.Set(nameID, value);
		public static void SetGlobalInt(string name, int value) => globals.Set(PropertyToID(name), (float)value);
		public static void SetGlobalInt(int nameID, int value) => globals.Set(nameID, (float)value);
		public static void SetGlobalColor(string name, Color value) => globals.Set(PropertyToID(name), value);
		public static void SetGlobalColor(int nameID, Color value) => globals.Set(nameID, value);
		public static void SetGlobalVector(string name, Vector4 value) => globals.Set(PropertyToID(name), value);
		public static void SetGlobalVector(int nameID, Vector4 value) => globals.Set(nameID, value);
		public static void SetGlobalMatrix(string name, Matrix4x4 value) => globals.Set(PropertyToID(name), value);
		public static void SetGlobalMatrix(int nameID, Matrix4x4 value) => globals.Set(nameID, value);
		public static void SetGlobalTexture(string name, Texture value) => globals.Set(PropertyToID(name), value);
		public static void SetGlobalTexture(int nameID, Texture value) => globals.Set(nameID, value);
		public static void SetGlobalFloatArray(int nameID, float[] values) => globals.Set(nameID, values);
		public static void SetGlobalVectorArray(int nameID, Vector4[] values) => globals.Set(nameID, values);
		public static void SetGlobalMatrixArray(int nameID, Matrix4x4[] values) => globals.Set(nameID, values);
		public static float GetGlobalFloat(string name) => globals.Get(PropertyToID(name), 0f);
		public static float GetGlobalFloat(int nameID) => globals.Get(nameID, 0f);
		public static int GetGlobalInt(string name) => (int)globals.Get(PropertyToID(name), 0f);
		public static int GetGlobalInt(int nameID) => (int)globals.Get(nameID, 0f);
		public static Color GetGlobalColor(string name) => globals.Get(PropertyToID(name), Color.clear);
		public static Color GetGlobalColor(int nameID) => globals.Get(nameID, Color.clear);
		public static Vector4 GetGlobalVector(string name) => globals.Get(PropertyToID(name), Vector4.zero);
		public static Vector4 GetGlobalVector(int nameID) => globals.Get(nameID, Vector4.zero);
		public static Matrix4x4 GetGlobalMatrix(int nameID) => globals.Get(nameID, Matrix4x4.identity);
		public static Texture GetGlobalTexture(int nameID) => globals.Get<Texture>(nameID, null);

		public static void WarmupAllShaders()
		{
		}
	}
}

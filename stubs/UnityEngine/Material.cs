// Stand-in for the engine's Material.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		private readonly PropertyStore properties = new PropertyStore();
		private readonly HashSet<string> keywords = new HashSet<string>();
		private readonly Dictionary<string, string> tags = new Dictionary<string, string>();
		private int renderQueueValue = -1;

		private Material()
		{
		}

		public Material(Shader shader)
		{
			this.shader = shader;
			this.name = shader != null ? shader.name : string.Empty;
		}

		public Material(Material source)
		{
			this.shader = source.shader;
			this.name = source.name;
			this.properties.CopyFrom(source.properties);
			this.keywords.UnionWith(source.keywords);
			this.renderQueueValue = source.renderQueueValue;
		}

		public Shader shader { get; set; }
		/// <summary>
		/// Fixed at 1; Unity reports the pass count of the material's shader.
		/// </summary>
		public int passCount => 1;
		public bool enableInstancing { get; set; }
		public MaterialGlobalIlluminationFlags globalIlluminationFlags { get; set; }
		public bool doubleSidedGI { get; set; }

		public int renderQueue
		{
			get => this.renderQueueValue >= 0 ? this.renderQueueValue : (this.shader != null ? this.shader.renderQueue : 2000);
			set => this.renderQueueValue = value;
		}

		public Color color
		{
			get => this.GetColor("_Color");
			set => this.SetColor("_Color", value);
		}

		public Texture mainTexture
		{
			get => this.GetTexture("_MainTex");
			set => this.SetTexture("_MainTex", value);
		}

		public Vector2 mainTextureOffset
		{
			get => this.GetTextureOffset("_MainTex");
			set => this.SetTextureOffset("_MainTex", value);
		}

		public Vector2 mainTextureScale
		{
			get => this.GetTextureScale("_MainTex");
			set => this.SetTextureScale("_MainTex", value);
		}

		public string[] shaderKeywords
		{
			get => new List<string>(this.keywords).ToArray();
			set
			{
				this.keywords.Clear();
				if (value != null)
				{
					this.keywords.UnionWith(value);
				}
			}
		}

		private static int Id(string name) => Shader.PropertyToID(name);

		/// <summary>
		/// Always true; Unity answers true only when the shader declares the property.
		/// </summary>
		public bool HasProperty(string name) => true;
		public bool HasProperty(int nameID) => true;
		public void SetFloat(string name, float value) => this.properties.Set(Id(name), value);
		public void SetFloat(int nameID, float value) => this.properties.Set(nameID, value);
		public float GetFloat(string name) => this.properties.Get(Id(name), 0f);
		public float GetFloat(int nameID) => this.properties.Get(nameID, 0f);
		public void SetInt(string name, int value) => this.properties.Set(Id(name), (float)value);
		public void SetInt(int nameID, int value) => this.properties.Set(nameID, (float)value);
		public int GetInt(string name) => (int)this.properties.Get(Id(name), 0f);
		public int GetInt(int nameID) => (int)this.properties.Get(nameID, 0f);
		public void SetInteger(string name, int value) => this.properties.Set(Id(name), (float)value);
		public void SetInteger(int nameID, int value) => this.properties.Set(nameID, (float)value);
		public int GetInteger(int nameID) => (int)this.properties.Get(nameID, 0f);
		public void SetColor(string name, Color value) => this.properties.Set(Id(name), value);
		public void SetColor(int nameID, Color value) => this.properties.Set(nameID, value);
		public Color GetColor(string name) => this.properties.Get(Id(name), Color.white);
		public Color GetColor(int nameID) => this.properties.Get(nameID, Color.white);
		public void SetVector(string name, Vector4 value) => this.properties.Set(Id(name), value);
		public void SetVector(int nameID, Vector4 value) => this.properties.Set(nameID, value);
		public Vector4 GetVector(string name) => this.properties.Get(Id(name), Vector4.zero);
		public Vector4 GetVector(int nameID) => this.properties.Get(nameID, Vector4.zero);
		public void SetMatrix(string name, Matrix4x4 value) => this.properties.Set(Id(name), value);
		public void SetMatrix(int nameID, Matrix4x4 value) => this.properties.Set(nameID, value);
		public Matrix4x4 GetMatrix(int nameID) => this.properties.Get(nameID, Matrix4x4.identity);
		public void SetTexture(string name, Texture value) => this.properties.Set(Id(name), value);
		public void SetTexture(int nameID, Texture value) => this.properties.Set(nameID, value);
		public Texture GetTexture(string name) => this.properties.Get<Texture>(Id(name), null);
		public Texture GetTexture(int nameID) => this.properties.Get<Texture>(nameID, null);
		public void SetTextureOffset(string name, Vector2 value) => this.properties.Set(Id(name + "_ST_Offset"), value);
		public void SetTextureOffset(int nameID, Vector2 value) => this.properties.Set(-nameID, value);
		public Vector2 GetTextureOffset(string name) => this.properties.Get(Id(name + "_ST_Offset"), Vector2.zero);
		public void SetTextureScale(string name, Vector2 value) => this.properties.Set(Id(name + "_ST_Scale"), value);
		public void SetTextureScale(int nameID, Vector2 value) => this.properties.Set(-nameID - 1000000, value);
		public Vector2 GetTextureScale(string name) => this.properties.Get(Id(name + "_ST_Scale"), Vector2.one);
		public void SetFloatArray(string name, float[] values) => this.properties.Set(Id(name), values);
		public void SetFloatArray(int nameID, float[] values) => this.properties.Set(nameID, values);
		public void SetFloatArray(int nameID, List<float> values) => this.properties.Set(nameID, values.ToArray());
		public void SetVectorArray(string name, Vector4[] values) => this.properties.Set(Id(name), values);
		public void SetVectorArray(int nameID, Vector4[] values) => this.properties.Set(nameID, values);
		public void SetVectorArray(int nameID, List<Vector4> values) => this.properties.Set(nameID, values.ToArray());
		public void SetColorArray(int nameID, Color[] values) => this.properties.Set(nameID, values);
		public void SetMatrixArray(int nameID, Matrix4x4[] values) => this.properties.Set(nameID, values);
		public void SetBuffer(string name, ComputeBuffer value) => this.properties.Set(Id(name), value);
		public void SetBuffer(int nameID, ComputeBuffer value) => this.properties.Set(nameID, value);
		public void EnableKeyword(string keyword) => this.keywords.Add(keyword);
		public void DisableKeyword(string keyword) => this.keywords.Remove(keyword);
		public bool IsKeywordEnabled(string keyword) => this.keywords.Contains(keyword);
		public void SetOverrideTag(string tag, string val) => this.tags[tag] = val;

		/// <summary>
		/// Reads only tags set through SetOverrideTag and ignores searchFallbacks; Unity also reads
		/// tags declared by the shader.
		/// </summary>
		public string GetTag(string tag, bool searchFallbacks)
		{
			return this.tags.TryGetValue(tag, out string value) ? value : string.Empty;
		}

		public string GetTag(string tag, bool searchFallbacks, string defaultValue)
		{
			return this.tags.TryGetValue(tag, out string value) ? value : defaultValue;
		}

		/// <summary>
		/// SetPass always reports success and FindPass always gives -1, with none of Unity's shader
		/// pass lookup; SetShaderPassEnabled is empty.
		/// </summary>
		public bool SetPass(int pass) => true;
		public void SetShaderPassEnabled(string passName, bool enabled)
		{
		}

		public int FindPass(string passName) => -1;

		public void CopyPropertiesFromMaterial(Material mat)
		{
			if (mat != null)
			{
				this.properties.CopyFrom(mat.properties);
				this.keywords.UnionWith(mat.keywords);
			}
		}

		/// <summary>
		/// Empty: this material is left unchanged, whereas Unity interpolates colors and floats
		/// between start and end.
		/// </summary>
		public void Lerp(Material start, Material end, float t)
		{
		}
	}

	[System.Flags]
	public enum MaterialGlobalIlluminationFlags
	{
		None = 0,
		RealtimeEmissive = 1,
		BakedEmissive = 2,
		EmissiveIsBlack = 4,
		AnyEmissive = 3
	}
}

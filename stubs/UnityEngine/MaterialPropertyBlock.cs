// Stand-in for the engine's MaterialPropertyBlock.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class MaterialPropertyBlock
	{
		private readonly PropertyStore properties = new PropertyStore();

		public bool isEmpty => this.properties.Count == 0;

		private static int Id(string name) => Shader.PropertyToID(name);

		public void Clear() => this.properties.Clear();
		public void SetFloat(string name, float value) => this.properties.Set(Id(name), value);
		public void SetFloat(int nameID, float value) => this.properties.Set(nameID, value);
		public float GetFloat(string name) => this.properties.Get(Id(name), 0f);
		public float GetFloat(int nameID) => this.properties.Get(nameID, 0f);
		public void SetInt(string name, int value) => this.properties.Set(Id(name), (float)value);
		public void SetInt(int nameID, int value) => this.properties.Set(nameID, (float)value);
		public int GetInt(string name) => (int)this.properties.Get(Id(name), 0f);
		public int GetInt(int nameID) => (int)this.properties.Get(nameID, 0f);
		public void SetColor(string name, Color value) => this.properties.Set(Id(name), value);
		public void SetColor(int nameID, Color value) => this.properties.Set(nameID, value);
		public Color GetColor(string name) => this.properties.Get(Id(name), Color.clear);
		public Color GetColor(int nameID) => this.properties.Get(nameID, Color.clear);
		public void SetVector(string name, Vector4 value) => this.properties.Set(Id(name), value);
		public void SetVector(int nameID, Vector4 value) => this.properties.Set(nameID, value);
		public Vector4 GetVector(string name) => this.properties.Get(Id(name), Vector4.zero);
		public Vector4 GetVector(int nameID) => this.properties.Get(nameID, Vector4.zero);
		public void SetMatrix(string name, Matrix4x4 value) => this.properties.Set(Id(name), value);
		public void SetMatrix(int nameID, Matrix4x4 value) => this.properties.Set(nameID, value);
		public Matrix4x4 GetMatrix(int nameID) => this.properties.Get(nameID, Matrix4x4.identity);
		public void SetTexture(string name, Texture value) => this.properties.Set(Id(name), value);
		public void SetTexture(int nameID, Texture value) => this.properties.Set(nameID, value);
		public Texture GetTexture(int nameID) => this.properties.Get<Texture>(nameID, null);
		public void SetBuffer(string name, ComputeBuffer value) => this.properties.Set(Id(name), value);
		public void SetBuffer(int nameID, ComputeBuffer value) => this.properties.Set(nameID, value);
		public void SetFloatArray(string name, float[] values) => this.properties.Set(Id(name), values);
		public void SetFloatArray(int nameID, float[] values) => this.properties.Set(nameID, values);
		public void SetFloatArray(int nameID, List<float> values) => this.properties.Set(nameID, values.ToArray());
		public void SetVectorArray(string name, Vector4[] values) => this.properties.Set(Id(name), values);
		public void SetVectorArray(int nameID, Vector4[] values) => this.properties.Set(nameID, values);
		public void SetVectorArray(int nameID, List<Vector4> values) => this.properties.Set(nameID, values.ToArray());
		public void SetMatrixArray(int nameID, Matrix4x4[] values) => this.properties.Set(nameID, values);
		public bool HasProperty(int nameID) => this.properties.Has(nameID);
		/// <summary>
		/// These three check only that some value was stored under the ID, of any type; Unity
		/// checks for a value of the named kind.
		/// </summary>
		public bool HasFloat(int nameID) => this.properties.Has(nameID);
		public bool HasVector(int nameID) => this.properties.Has(nameID);
		public bool HasColor(int nameID) => this.properties.Has(nameID);
	}
}

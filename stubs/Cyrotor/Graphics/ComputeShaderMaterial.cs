// Stand-in for the graphics layer's compute kernel with its uniforms; there is no GPU here, values are held and dispatches do nothing.
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.Graphics
{
	public struct ComputeShaderMaterial
	{
		[System.Flags]
		public enum SetUniformOptions
		{
			NoBuffering = 0,
			DoubleBuffered = 1,
			FrontAndBackKeywords = 2,
		}

		private Dictionary<int, object> uniforms;

		public ComputeShaderMaterial(string kernelName, int threadGroupSizeX, int threadGroupSizeY, int threadGroupSizeZ)
		{
			this.KernelName = kernelName;
			this.ThreadGroupSizeX = threadGroupSizeX;
			this.ThreadGroupSizeY = threadGroupSizeY;
			this.ThreadGroupSizeZ = threadGroupSizeZ;
			this.uniforms = new Dictionary<int, object>();
		}

		public string KernelName { get; private set; }

		public int ThreadGroupSizeX { get; private set; }

		public int ThreadGroupSizeY { get; private set; }

		public int ThreadGroupSizeZ { get; private set; }

		public bool IsValid
		{
			get
			{
				return !string.IsNullOrEmpty(this.KernelName);
			}
		}

		public static int GetStringId(string name)
		{
			return ShaderString.ToId(name);
		}

		public void LoadIFN()
		{
			if (this.uniforms == null)
			{
				this.uniforms = new Dictionary<int, object>();
			}
		}

		public object GetUniform(int id)
		{
			object value;
			return this.uniforms != null && this.uniforms.TryGetValue(id, out value) ? value : null;
		}

		public void SetFloat(int id, float value, SetUniformOptions options = SetUniformOptions.NoBuffering)
		{
			this.Set(id, value);
		}

		public void SetInt(int id, int value, SetUniformOptions options = SetUniformOptions.NoBuffering)
		{
			this.Set(id, value);
		}

		public void SetInt(int id, string name, int value, SetUniformOptions options = SetUniformOptions.NoBuffering)
		{
			this.Set(id, value);
		}

		public void SetBool(int id, bool value, SetUniformOptions options = SetUniformOptions.NoBuffering)
		{
			this.Set(id, value);
		}

		public void SetVector(int id, Vector4 value, SetUniformOptions options = SetUniformOptions.NoBuffering)
		{
			this.Set(id, value);
		}

		public void SetFrontBuffer<T>(int id, ReadWriteBuffer1D<T> buffer, SetUniformOptions options = SetUniformOptions.NoBuffering) where T : struct
		{
			this.Set(id, buffer);
		}

		public void SetFrontBuffer<T>(int id, string name, ReadWriteBuffer1D<T> buffer, SetUniformOptions options = SetUniformOptions.NoBuffering) where T : struct
		{
			this.Set(id, buffer);
		}

		public void DispatchGrid(int x, int y = 1, int z = 1)
		{
		}

		private void Set(int id, object value)
		{
			if (this.uniforms == null)
			{
				this.uniforms = new Dictionary<int, object>();
			}
			this.uniforms[id] = value;
		}
	}
}

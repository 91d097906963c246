// Stand-in for the engine's ComputeBuffer.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class ComputeBuffer : IDisposable
	{
		private Array data;

		public ComputeBuffer(int count, int stride)
			: this(count, stride, ComputeBufferType.Default)
		{
		}

		public ComputeBuffer(int count, int stride, ComputeBufferType type)
		{
			this.count = count;
			this.stride = stride;
		}

		public int count { get; }
		public int stride { get; }
		public string name { get; set; }
		/// <summary>
		/// Stays true after Release when count is above zero; Unity reports a released buffer as
		/// invalid.
		/// </summary>
		public bool IsValid() => this.data != null || this.count > 0;

		public void SetData(Array data)
		{
			this.data = (Array)data.Clone();
		}

		public void SetData<T>(List<T> data) where T : struct
		{
			this.data = data.ToArray();
		}

		/// <summary>
		/// The offsets and count are ignored, unlike Unity.
		/// </summary>
		public void SetData(Array data, int managedBufferStartIndex, int computeBufferStartIndex, int count)
		{
			this.data = (Array)data.Clone();
		}

		public void SetData<T>(List<T> data, int managedBufferStartIndex, int computeBufferStartIndex, int count) where T : struct
		{
			this.data = data.ToArray();
		}

		public void GetData(Array data)
		{
			if (this.data != null)
			{
				Array.Copy(this.data, data, Math.Min(this.data.Length, data.Length));
			}
		}

		public void Release()
		{
			this.data = null;
		}

		public void Dispose()
		{
			this.Release();
		}
	}

	public enum ComputeBufferType
	{
		Default = 0,
		Raw = 1,
		Append = 2,
		Counter = 4,
		Constant = 8,
		Structured = 16,
		IndirectArguments = 256
	}
}

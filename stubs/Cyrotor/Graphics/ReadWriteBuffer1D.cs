// Stand-in for the graphics layer's CPU-side copy of a GPU buffer; there is no GPU here, the content is only held.
namespace Cyrotor.Graphics
{
	[System.Flags]
	public enum ReadWriteBuffer1DOption
	{
		None = 0,
		DoubleBuffered = 1,
		AsynchronousReadback = 2,
		KeepDataInVRAMForReadback = 4,
	}

	public class ReadWriteBuffer1D<T> where T : struct
	{
		private readonly T defaultValue;

		public ReadWriteBuffer1D(string name, int size, T defaultValue, ReadWriteBuffer1DOption options = ReadWriteBuffer1DOption.None)
		{
			this.Name = name;
			this.Size = size;
			this.defaultValue = defaultValue;
			this.Options = options;
			this.WriteContent = new T[size];
			for (int index = 0; index < size; index++)
			{
				this.WriteContent[index] = defaultValue;
			}
		}

		public string Name { get; private set; }

		public int Size { get; private set; }

		public ReadWriteBuffer1DOption Options { get; private set; }

		public T[] WriteContent { get; private set; }

		public bool Created { get; private set; }

		public bool IsStatic { get; private set; }

		public void Create(bool isStatic = false)
		{
			this.IsStatic = isStatic;
			this.Created = true;
		}

		public void Release()
		{
			this.Created = false;
		}

		public void SetData(T[] data)
		{
			if (data == null)
			{
				return;
			}
			int count = System.Math.Min(data.Length, this.WriteContent.Length);
			System.Array.Copy(data, this.WriteContent, count);
		}

		public void Apply()
		{
		}

		public void AddToMaterialPropertyBlock(ShaderString shaderString, UnityEngine.MaterialPropertyBlock materialPropertyBlock)
		{
		}
	}
}

// Stand-in for the engine's Texture.
namespace UnityEngine
{
	public class Texture : Object
	{
		protected int widthValue;
		protected int heightValue;

		protected Texture()
		{
		}

		public virtual int width
		{
			get => this.widthValue;
			set => this.widthValue = value;
		}

		public virtual int height
		{
			get => this.heightValue;
			set => this.heightValue = value;
		}

		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
		public TextureWrapMode wrapModeU { get; set; }
		public TextureWrapMode wrapModeV { get; set; }
		public int anisoLevel { get; set; } = 1;
		public float mipMapBias { get; set; }
		/// <summary>
		/// Fixed here; Unity reports the texture's actual mip count and readability.
		/// </summary>
		public virtual int mipmapCount => 1;
		public virtual bool isReadable => true;
		public Vector2 texelSize => new Vector2(this.widthValue > 0 ? 1f / this.widthValue : 0f, this.heightValue > 0 ? 1f / this.heightValue : 0f);
		public uint updateCount { get; protected set; }

		/// <summary>
		/// Always IntPtr.Zero here; Unity returns the native texture handle.
		/// </summary>
		public System.IntPtr GetNativeTexturePtr()
		{
			return System.IntPtr.Zero;
		}

		public void IncrementUpdateCount()
		{
			this.updateCount++;
		}
	}

	public enum FilterMode
	{
		Point = 0,
		Bilinear = 1,
		Trilinear = 2
	}

	public enum TextureWrapMode
	{
		Repeat = 0,
		Clamp = 1,
		Mirror = 2,
		MirrorOnce = 3
	}

	public enum TextureFormat
	{
		Alpha8 = 1,
		ARGB4444 = 2,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5,
		RGB565 = 7,
		R16 = 9,
		DXT1 = 10,
		DXT5 = 12,
		RGBA4444 = 13,
		BGRA32 = 14,
		RHalf = 15,
		RGHalf = 16,
		RGBAHalf = 17,
		RFloat = 18,
		RGFloat = 19,
		RGBAFloat = 20,
		YUY2 = 21,
		RGB9e5Float = 22,
		BC6H = 24,
		BC7 = 25,
		BC4 = 26,
		BC5 = 27,
		DXT1Crunched = 28,
		DXT5Crunched = 29,
		RG16 = 62,
		R8 = 63,
		RG32 = 72,
		RGB48 = 73,
		RGBA64 = 74
	}
}

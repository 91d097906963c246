// Stand-in for the engine's RenderTexture.
namespace UnityEngine
{
	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth)
		{
			this.widthValue = width;
			this.heightValue = height;
			this.depth = depth;
		}

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
			: this(width, height, depth)
		{
			this.format = format;
		}

		/// <summary>
		/// readWrite is ignored, so sRGB is not set from it as it is in Unity.
		/// </summary>
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
			: this(width, height, depth)
		{
			this.format = format;
		}

		public RenderTexture(RenderTexture textureToCopy)
			: this(textureToCopy.width, textureToCopy.height, textureToCopy.depth, textureToCopy.format)
		{
		}

		public static RenderTexture active { get; set; }
		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }
		public bool sRGB { get; set; }
		public bool useMipMap { get; set; }
		public bool autoGenerateMips { get; set; }
		public bool enableRandomWrite { get; set; }
		public int antiAliasing { get; set; } = 1;
		public int volumeDepth { get; set; } = 1;
		public bool isCreated { get; private set; }

		/// <summary>
		/// Only sets the flag and always succeeds, while Unity allocates the GPU resource and can
		/// fail.
		/// </summary>
		public bool Create()
		{
			this.isCreated = true;
			return true;
		}

		public void Release()
		{
			this.isCreated = false;
		}

		public bool IsCreated()
		{
			return this.isCreated;
		}

		public void DiscardContents()
		{
		}

		/// <summary>
		/// Every call builds a new texture, unlike Unity's pooled temporaries, and ReleaseTemporary
		/// below does nothing.
		/// </summary>
		public static RenderTexture GetTemporary(int width, int height)
		{
			return new RenderTexture(width, height, 0);
		}

		public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
		{
			return new RenderTexture(width, height, depthBuffer);
		}

		public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
		{
			return new RenderTexture(width, height, depthBuffer, format);
		}

		public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite)
		{
			return new RenderTexture(width, height, depthBuffer, format);
		}

		public static void ReleaseTemporary(RenderTexture temp)
		{
		}
	}

	public enum RenderTextureFormat
	{
		ARGB32 = 0,
		Depth = 1,
		ARGBHalf = 2,
		Shadowmap = 3,
		RGB565 = 4,
		ARGB4444 = 5,
		ARGB1555 = 6,
		Default = 7,
		ARGB2101010 = 8,
		DefaultHDR = 9,
		ARGB64 = 10,
		ARGBFloat = 11,
		RGFloat = 12,
		RGHalf = 13,
		RFloat = 14,
		RHalf = 15,
		R8 = 16,
		ARGBInt = 17,
		RGInt = 18,
		RInt = 19,
		BGRA32 = 20,
		RGB111110Float = 22,
		RG32 = 23,
		RGBAUShort = 24,
		RG16 = 25,
		R16 = 28
	}

	public enum RenderTextureReadWrite
	{
		Default = 0,
		Linear = 1,
		sRGB = 2
	}
}

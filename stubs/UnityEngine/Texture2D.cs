// Stand-in for the engine's Texture2D.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public sealed class Texture2D : Texture
	{
		private static Texture2D white;
		private static Texture2D black;
		private static Texture2D gray;
		private Color[] pixels;

		private Texture2D()
			: this(1, 1)
		{
		}

		public Texture2D(int width, int height)
			: this(width, height, TextureFormat.RGBA32, true, false)
		{
		}

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
			: this(width, height, textureFormat, mipChain, false)
		{
		}

		/// <summary>
		/// mipChain and linear are ignored here; Unity allocates a mip chain when mipChain is true.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
		{
			this.widthValue = Math.Max(0, width);
			this.heightValue = Math.Max(0, height);
			this.format = textureFormat;
			this.pixels = new Color[this.widthValue * this.heightValue];
		}

		public Texture2D(int width, int height, TextureFormat textureFormat, int mipCount, bool linear)
			: this(width, height, textureFormat, mipCount > 1, linear)
		{
		}

		public TextureFormat format { get; private set; }
		public bool alphaIsTransparency { get; set; }

		public static Texture2D whiteTexture => white ?? (white = Filled(Color.white, "UnityWhite"));
		public static Texture2D blackTexture => black ?? (black = Filled(Color.black, "UnityBlack"));
		public static Texture2D grayTexture => gray ?? (gray = Filled(Color.gray, "UnityGray"));

		private static Texture2D Filled(Color color, string name)
		{
			Texture2D texture = new Texture2D(4, 4);
			texture.name = name;
			for (int i = 0; i < texture.pixels.Length; i++)
			{
				texture.pixels[i] = color;
			}
			return texture;
		}

		public Color GetPixel(int x, int y)
		{
			if (this.pixels.Length == 0)
			{
				return Color.clear;
			}
			x = Mathf.Clamp(x, 0, this.widthValue - 1);
			y = Mathf.Clamp(y, 0, this.heightValue - 1);
			return this.pixels[y * this.widthValue + x];
		}

		/// <summary>
		/// Samples one nearest pixel with no blending here; Unity interpolates between the four
		/// surrounding pixels.
		/// </summary>
		public Color GetPixelBilinear(float u, float v)
		{
			return this.GetPixel(Mathf.FloorToInt(u * this.widthValue), Mathf.FloorToInt(v * this.heightValue));
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < this.widthValue && y < this.heightValue)
			{
				this.pixels[y * this.widthValue + x] = color;
			}
		}

		public Color[] GetPixels()
		{
			return (Color[])this.pixels.Clone();
		}

		/// <summary>
		/// miplevel is ignored here, so every level gives the base pixels; Unity returns the chosen
		/// mip level.
		/// </summary>
		public Color[] GetPixels(int miplevel)
		{
			return this.GetPixels();
		}

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			Color[] result = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
			{
				for (int i = 0; i < blockWidth; i++)
				{
					result[j * blockWidth + i] = this.GetPixel(x + i, y + j);
				}
			}
			return result;
		}

		public Color32[] GetPixels32()
		{
			Color32[] result = new Color32[this.pixels.Length];
			for (int i = 0; i < result.Length; i++)
			{
				result[i] = this.pixels[i];
			}
			return result;
		}

		public Color32[] GetPixels32(int miplevel)
		{
			return this.GetPixels32();
		}

		public void SetPixels(Color[] colors)
		{
			Array.Copy(colors, this.pixels, Math.Min(colors.Length, this.pixels.Length));
		}

		public void SetPixels(Color[] colors, int miplevel)
		{
			this.SetPixels(colors);
		}

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			for (int j = 0; j < blockHeight; j++)
			{
				for (int i = 0; i < blockWidth; i++)
				{
					this.SetPixel(x + i, y + j, colors[j * blockWidth + i]);
				}
			}
		}

		public void SetPixels32(Color32[] colors)
		{
			for (int i = 0; i < Math.Min(colors.Length, this.pixels.Length); i++)
			{
				this.pixels[i] = colors[i];
			}
		}

		public void SetPixels32(Color32[] colors, int miplevel)
		{
			this.SetPixels32(colors);
		}

		public void SetPixels32(int x, int y, int blockWidth, int blockHeight, Color32[] colors)
		{
			for (int j = 0; j < blockHeight; j++)
			{
				for (int i = 0; i < blockWidth; i++)
				{
					this.SetPixel(x + i, y + j, colors[j * blockWidth + i]);
				}
			}
		}

		public void Apply()
		{
			this.updateCount++;
		}

		public void Apply(bool updateMipmaps)
		{
			this.Apply();
		}

		public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
		{
			this.Apply();
		}

		public bool Resize(int width, int height)
		{
			this.widthValue = width;
			this.heightValue = height;
			this.pixels = new Color[width * height];
			return true;
		}

		public bool Resize(int width, int height, TextureFormat format, bool hasMipMap)
		{
			this.format = format;
			return this.Resize(width, height);
		}

		public bool Reinitialize(int width, int height)
		{
			return this.Resize(width, height);
		}

		/// <summary>
		/// Does nothing here; Unity copies pixels from the active render target.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
		}

		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
		}

		public void Compress(bool highQuality)
		{
		}

		/// <summary>
		/// Never decodes and always returns false here; Unity loads PNG or JPG data and resizes the
		/// texture.
		/// </summary>
		public bool LoadImage(byte[] data)
		{
			return false;
		}

		public bool LoadImage(byte[] data, bool markNonReadable)
		{
			return false;
		}

		/// <summary>
		/// Does nothing here; Unity replaces the pixels with the given raw data.
		/// </summary>
		public void LoadRawTextureData(byte[] data)
		{
		}

		/// <summary>
		/// Always four bytes per pixel in RGBA order, whatever format holds; Unity returns the data
		/// in the texture's own format.
		/// </summary>
		public byte[] GetRawTextureData()
		{
			byte[] data = new byte[this.pixels.Length * 4];
			Color32[] colors = this.GetPixels32();
			for (int i = 0; i < colors.Length; i++)
			{
				data[i * 4] = colors[i].r;
				data[i * 4 + 1] = colors[i].g;
				data[i * 4 + 2] = colors[i].b;
				data[i * 4 + 3] = colors[i].a;
			}
			return data;
		}

		public byte[] EncodeToPNG()
		{
			MemoryStream raw = new MemoryStream();
			Color32[] colors = this.GetPixels32();
			for (int y = this.heightValue - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < this.widthValue; x++)
				{
					Color32 c = colors[y * this.widthValue + x];
					raw.WriteByte(c.r);
					raw.WriteByte(c.g);
					raw.WriteByte(c.b);
					raw.WriteByte(c.a);
				}
			}
			MemoryStream compressed = new MemoryStream();
			using (ZLibStream zlib = new ZLibStream(compressed, CompressionLevel.Optimal, true))
			{
				raw.Position = 0;
				raw.CopyTo(zlib);
			}
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] header = new byte[13];
			WriteBigEndian(header, 0, (uint)this.widthValue);
			WriteBigEndian(header, 4, (uint)this.heightValue);
			header[8] = 8;
			header[9] = 6;
			WriteChunk(png, "IHDR", header);
			WriteChunk(png, "IDAT", compressed.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		/// <summary>
		/// Returns PNG bytes here; Unity encodes JPEG.
		/// </summary>
		public byte[] EncodeToJPG()
		{
			return this.EncodeToPNG();
		}

		public byte[] EncodeToJPG(int quality)
		{
			return this.EncodeToPNG();
		}

		private static void WriteBigEndian(byte[] buffer, int offset, uint value)
		{
			buffer[offset] = (byte)(value >> 24);
			buffer[offset + 1] = (byte)(value >> 16);
			buffer[offset + 2] = (byte)(value >> 8);
			buffer[offset + 3] = (byte)value;
		}

		private static void WriteChunk(Stream stream, string type, byte[] data)
		{
			byte[] length = new byte[4];
			WriteBigEndian(length, 0, (uint)data.Length);
			stream.Write(length, 0, 4);
			byte[] typeBytes = System.Text.Encoding.ASCII.GetBytes(type);
			stream.Write(typeBytes, 0, 4);
			stream.Write(data, 0, data.Length);
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in typeBytes)
			{
				crc = Crc(crc, b);
			}
			foreach (byte b in data)
			{
				crc = Crc(crc, b);
			}
			byte[] crcBytes = new byte[4];
			WriteBigEndian(crcBytes, 0, crc ^ 0xFFFFFFFFu);
			stream.Write(crcBytes, 0, 4);
		}

		private static uint Crc(uint crc, byte b)
		{
			crc ^= b;
			for (int k = 0; k < 8; k++)
			{
				crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
			}
			return crc;
		}
	}
}

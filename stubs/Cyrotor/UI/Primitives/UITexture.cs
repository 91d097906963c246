// Stand-in for the maker's UI texture reference: a placeholder that records what it names.
using UnityEngine;

namespace Cyrotor.UI
{
	public struct UITexture
	{
		public static readonly UITexture None = default(UITexture);

		public static readonly UITexture White = new UITexture("White");

		private string assetPath;

		private Texture texture;

		private Rect? subCoordinates;

		public UITexture(string assetPath)
		{
			this.assetPath = assetPath;
			this.texture = null;
			this.subCoordinates = null;
			this.Flags = UITextureFlags.None;
			this.ColorFormat = UITextureColorFormat.Default;
		}

		public UITexture(Cyrotor.Framework.Guid guid)
			: this(guid.ToString())
		{
		}

		public UITexture(Cyrotor.Framework.Guid guid, UITextureFlags flags, UITextureColorFormat colorFormat, Texture texture)
			: this(guid.ToString(), flags, colorFormat, texture)
		{
		}

		public UITexture(string assetPath, UITextureFlags flags, UITextureColorFormat colorFormat, Texture texture)
		{
			this.assetPath = assetPath;
			this.texture = texture;
			this.subCoordinates = null;
			this.Flags = flags;
			this.ColorFormat = colorFormat;
		}

		public UITextureFlags Flags { get; }

		public UITextureColorFormat ColorFormat { get; }

		public bool IsDefined
		{
			get
			{
				return !string.IsNullOrEmpty(this.assetPath) || this.texture != null;
			}
		}

		public bool Loaded
		{
			get
			{
				return this.IsDefined;
			}
		}

		public string AssetPath
		{
			get
			{
				return this.assetPath ?? string.Empty;
			}
		}

		public Texture Texture
		{
			get
			{
				return this.texture;
			}
		}

		public Rect Coordinates
		{
			get
			{
				return this.subCoordinates ?? new Rect(0f, 0f, 1f, 1f);
			}
		}

		public Rect SubCoordinates
		{
			get
			{
				return this.Coordinates;
			}

			set
			{
				this.subCoordinates = value;
			}
		}

		public Vector2 WidthHeight
		{
			get
			{
				return this.texture != null ? new Vector2(this.texture.width, this.texture.height) : Vector2.zero;
			}
		}

		public float Aspect
		{
			get
			{
				Vector2 size = this.WidthHeight;
				return size.y > 0f ? size.x / size.y : 1f;
			}
		}

		public void RequestSize()
		{
		}

		public void RequestAsset()
		{
		}

		public static bool operator ==(UITexture left, UITexture right)
		{
			return left.Equals(right);
		}

		public static bool operator !=(UITexture left, UITexture right)
		{
			return !left.Equals(right);
		}

		public bool Equals(UITexture other)
		{
			return this.AssetPath == other.AssetPath && this.texture == other.texture;
		}

		public override bool Equals(object obj)
		{
			return obj is UITexture other && this.Equals(other);
		}

		public override int GetHashCode()
		{
			return this.AssetPath.GetHashCode();
		}

		public override string ToString()
		{
			return this.AssetPath;
		}
	}

	public enum UITextureFlags
	{
		None = 0,
		NoFlag = 0,
	}

	public enum UITextureColorFormat
	{
		Default,
		Unknown,
		Color,
		sRGB,
	}
}

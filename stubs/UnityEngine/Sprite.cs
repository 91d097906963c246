// Stand-in for the engine's Sprite.
namespace UnityEngine
{
	public sealed class Sprite : Object
	{
		private Sprite()
		{
		}

		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Rect textureRect => this.rect;
		/// <summary>
		/// Holds the normalized pivot given to Create; Unity reports the pivot in pixels.
		/// </summary>
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; } = 100f;
		public Vector4 border { get; private set; }
		/// <summary>
		/// Always centred at the origin here; Unity offsets the bounds by the pivot.
		/// </summary>
		public Bounds bounds => new Bounds(Vector3.zero, new Vector3(this.rect.width / this.pixelsPerUnit, this.rect.height / this.pixelsPerUnit, 0f));
		public Vector2[] vertices => new Vector2[0];
		public ushort[] triangles => new ushort[0];
		public Vector2[] uv => new Vector2[0];

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return Create(texture, rect, pivot, 100f, 0u, SpriteMeshType.Tight, Vector4.zero);
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return Create(texture, rect, pivot, pixelsPerUnit, 0u, SpriteMeshType.Tight, Vector4.zero);
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude)
		{
			return Create(texture, rect, pivot, pixelsPerUnit, extrude, SpriteMeshType.Tight, Vector4.zero);
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType)
		{
			return Create(texture, rect, pivot, pixelsPerUnit, extrude, meshType, Vector4.zero);
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
		{
			return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, border = border, name = texture != null ? texture.name : string.Empty };
		}
	}

	public enum SpriteMeshType
	{
		FullRect = 0,
		Tight = 1
	}
}

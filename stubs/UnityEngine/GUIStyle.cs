// Stand-in for the engine's GUIStyle.
namespace UnityEngine
{
	public sealed class GUIStyle
	{
		public GUIStyle()
		{
			this.name = string.Empty;
		}

		public GUIStyle(GUIStyle other)
		{
			if (other == null)
			{
				this.name = string.Empty;
				return;
			}
			this.name = other.name;
			this.normal = new GUIStyleState(other.normal);
			this.hover = new GUIStyleState(other.hover);
			this.active = new GUIStyleState(other.active);
			this.focused = new GUIStyleState(other.focused);
			this.onNormal = new GUIStyleState(other.onNormal);
			this.onHover = new GUIStyleState(other.onHover);
			this.onActive = new GUIStyleState(other.onActive);
			this.onFocused = new GUIStyleState(other.onFocused);
			this.border = new RectOffset(other.border.left, other.border.right, other.border.top, other.border.bottom);
			this.margin = new RectOffset(other.margin.left, other.margin.right, other.margin.top, other.margin.bottom);
			this.padding = new RectOffset(other.padding.left, other.padding.right, other.padding.top, other.padding.bottom);
			this.overflow = new RectOffset(other.overflow.left, other.overflow.right, other.overflow.top, other.overflow.bottom);
			this.font = other.font;
			this.fontSize = other.fontSize;
			this.fontStyle = other.fontStyle;
			this.alignment = other.alignment;
			this.wordWrap = other.wordWrap;
			this.richText = other.richText;
			this.clipping = other.clipping;
			this.imagePosition = other.imagePosition;
			this.contentOffset = other.contentOffset;
			this.fixedWidth = other.fixedWidth;
			this.fixedHeight = other.fixedHeight;
			this.stretchWidth = other.stretchWidth;
			this.stretchHeight = other.stretchHeight;
		}

		public static GUIStyle none => new GUIStyle();

		public string name { get; set; }
		public GUIStyleState normal { get; set; } = new GUIStyleState();
		public GUIStyleState hover { get; set; } = new GUIStyleState();
		public GUIStyleState active { get; set; } = new GUIStyleState();
		public GUIStyleState focused { get; set; } = new GUIStyleState();
		public GUIStyleState onNormal { get; set; } = new GUIStyleState();
		public GUIStyleState onHover { get; set; } = new GUIStyleState();
		public GUIStyleState onActive { get; set; } = new GUIStyleState();
		public GUIStyleState onFocused { get; set; } = new GUIStyleState();
		public RectOffset border { get; set; } = new RectOffset();
		public RectOffset margin { get; set; } = new RectOffset();
		public RectOffset padding { get; set; } = new RectOffset();
		public RectOffset overflow { get; set; } = new RectOffset();
		public Font font { get; set; }
		public int fontSize { get; set; }
		public FontStyle fontStyle { get; set; }
		public TextAnchor alignment { get; set; }
		public bool wordWrap { get; set; }
		public bool richText { get; set; } = true;
		public TextClipping clipping { get; set; }
		public ImagePosition imagePosition { get; set; }
		public Vector2 contentOffset { get; set; }
		public float fixedWidth { get; set; }
		public float fixedHeight { get; set; }
		public bool stretchWidth { get; set; }
		public bool stretchHeight { get; set; }
		public float lineHeight => (this.fontSize > 0 ? this.fontSize : 13) * 1.2f;

		/// <summary>
		/// Unity measures text with the font, but this stub only estimates: each character is 0.6
		/// of fontSize (13 when unset). So five characters at size 0 are 39 wide plus
		/// padding.horizontal, and the height is one 1.2-size line plus padding.vertical.
		/// </summary>
		public Vector2 CalcSize(GUIContent content)
		{
			string text = content?.text ?? string.Empty;
			float charWidth = (this.fontSize > 0 ? this.fontSize : 13) * 0.6f;
			float width = this.fixedWidth > 0f ? this.fixedWidth : text.Length * charWidth + this.padding.horizontal;
			float height = this.fixedHeight > 0f ? this.fixedHeight : this.lineHeight + this.padding.vertical;
			return new Vector2(width, height);
		}

		/// <summary>
		/// Wrapped text is given ceil(width needed / width given) lines, so 100 wide in 40 makes
		/// three lines of lineHeight, plus the vertical padding.
		/// </summary>
		public float CalcHeight(GUIContent content, float width)
		{
			Vector2 size = this.CalcSize(content);
			if (!this.wordWrap || width <= 0f || size.x <= width)
			{
				return size.y;
			}
			return Mathf.Ceil(size.x / width) * this.lineHeight + this.padding.vertical;
		}

		public void CalcMinMaxWidth(GUIContent content, out float minWidth, out float maxWidth)
		{
			Vector2 size = this.CalcSize(content);
			minWidth = size.x;
			maxWidth = size.x;
		}

		public Vector2 CalcScreenSize(Vector2 contentSize)
		{
			return contentSize + new Vector2(this.padding.horizontal, this.padding.vertical);
		}

		public static implicit operator GUIStyle(string str)
		{
			return GUI.skin.GetStyle(str);
		}

		public override string ToString()
		{
			return "GUIStyle '" + this.name + "'";
		}
	}
}

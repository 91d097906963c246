// Stand-in for the engine's GUIContent.
namespace UnityEngine
{
	public class GUIContent
	{
		public static GUIContent none = new GUIContent(string.Empty);

		public GUIContent()
		{
			this.text = string.Empty;
			this.tooltip = string.Empty;
		}

		public GUIContent(string text)
			: this(text, null, string.Empty)
		{
		}

		public GUIContent(Texture image)
			: this(string.Empty, image, string.Empty)
		{
		}

		public GUIContent(string text, Texture image)
			: this(text, image, string.Empty)
		{
		}

		public GUIContent(string text, string tooltip)
			: this(text, null, tooltip)
		{
		}

		public GUIContent(Texture image, string tooltip)
			: this(string.Empty, image, tooltip)
		{
		}

		public GUIContent(string text, Texture image, string tooltip)
		{
			this.text = text;
			this.image = image;
			this.tooltip = tooltip;
		}

		public GUIContent(GUIContent src)
		{
			this.text = src.text;
			this.image = src.image;
			this.tooltip = src.tooltip;
		}

		public string text { get; set; }
		public Texture image { get; set; }
		public string tooltip { get; set; }

		public override string ToString()
		{
			return this.text;
		}
	}
}

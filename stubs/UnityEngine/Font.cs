// Stand-in for the engine's Font.
namespace UnityEngine
{
	/// <summary>
	/// Stands for a font by name only. Metrics are fixed at zero, every character counts as
	/// present, and no OS fonts are listed.
	/// </summary>
	public sealed class Font : Object
	{
		public Font()
		{
		}

		public Font(string name)
		{
			this.name = name;
		}

		public Material material { get; set; }
		public string[] fontNames { get; set; } = new string[0];
		public bool dynamic => true;
		public int ascent => 0;
		public int fontSize => 0;
		public int lineHeight => 0;

		public static Font CreateDynamicFontFromOSFont(string fontname, int size)
		{
			return new Font(fontname);
		}

		public static Font CreateDynamicFontFromOSFont(string[] fontnames, int size)
		{
			return new Font(fontnames != null && fontnames.Length > 0 ? fontnames[0] : string.Empty);
		}

		public static string[] GetOSInstalledFontNames()
		{
			return new string[0];
		}

		public bool HasCharacter(char c)
		{
			return true;
		}

		public void RequestCharactersInTexture(string characters)
		{
		}

		public void RequestCharactersInTexture(string characters, int size)
		{
		}

		public void RequestCharactersInTexture(string characters, int size, FontStyle style)
		{
		}
	}
}

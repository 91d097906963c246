// Stand-in for the engine's ColorUtility.
using System;
using System.Globalization;

namespace UnityEngine
{
	public class ColorUtility
	{
		public static string ToHtmlStringRGB(Color color)
		{
			Color32 c = color;
			return string.Format("{0:X2}{1:X2}{2:X2}", c.r, c.g, c.b);
		}

		public static string ToHtmlStringRGBA(Color color)
		{
			Color32 c = color;
			return string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", c.r, c.g, c.b, c.a);
		}

		public static bool TryParseHtmlString(string htmlString, out Color color)
		{
			color = Color.white;
			if (string.IsNullOrEmpty(htmlString))
			{
				return false;
			}
			// Hex digits are read with or without a leading '#', whereas Unity parses hex only
			// after '#' and reads other strings as colour names.
			string hex = htmlString.StartsWith("#", StringComparison.Ordinal) ? htmlString.Substring(1) : htmlString;
			if (hex.Length == 3 || hex.Length == 4)
			{
				string expanded = string.Empty;
				foreach (char ch in hex)
				{
					expanded += new string(ch, 2);
				}
				hex = expanded;
			}
			if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint value))
			{
				// Only these names are recognised, whereas Unity's list also includes names such
				// as orange and teal.
				switch (htmlString.ToLowerInvariant())
				{
					case "red": color = Color.red; return true;
					case "green": color = Color.green; return true;
					case "blue": color = Color.blue; return true;
					case "white": color = Color.white; return true;
					case "black": color = Color.black; return true;
					case "yellow": color = Color.yellow; return true;
					case "cyan": color = Color.cyan; return true;
					case "magenta": color = Color.magenta; return true;
					case "grey":
					case "gray": color = Color.gray; return true;
					default: return false;
				}
			}
			if (hex.Length == 6)
			{
				value = (value << 8) | 0xFF;
			}
			color = new Color32((byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value);
			return true;
		}
	}
}

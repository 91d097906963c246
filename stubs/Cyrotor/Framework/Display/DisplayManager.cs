// Stand-in for the framework's display helpers: reads a resolution written as text.
using System.Globalization;

namespace Cyrotor.Framework.Display
{
	public static class DisplayManager
	{
		public static bool TryParseResolution(string text, out UnityEngine.Resolution resolution)
		{
			resolution = default(UnityEngine.Resolution);
			if (string.IsNullOrEmpty(text))
			{
				return false;
			}
			string size = text;
			int at = size.IndexOf('@');
			if (at >= 0)
			{
				size = size.Substring(0, at);
			}
			string[] parts = size.Split('x', 'X');
			if (parts.Length != 2)
			{
				return false;
			}
			int width;
			int height;
			if (!int.TryParse(parts[0].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out width) || !int.TryParse(parts[1].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out height) || width <= 0 || height <= 0)
			{
				return false;
			}
			resolution.width = width;
			resolution.height = height;
			if (at >= 0)
			{
				string rate = text.Substring(at + 1).Replace("Hz", string.Empty).Trim();
				int refreshRate;
				if (int.TryParse(rate, NumberStyles.Integer, CultureInfo.InvariantCulture, out refreshRate))
				{
					resolution.refreshRate = refreshRate;
				}
			}
			return true;
		}
	}
}

// Stand-in for the framework's display mode names.
namespace Cyrotor.Framework.Display
{
	public static class DisplayMode
	{
		public const string Fullscreen = "Fullscreen";

		public const string Windowed = "Windowed";

		public const string Borderless = "Borderless";

		public static readonly string[] names = new string[] { DisplayMode.Fullscreen, DisplayMode.Windowed, DisplayMode.Borderless };
	}
}

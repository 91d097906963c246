// Stand-in for the embedded browser's cursor and input settings.
namespace ZenFulcrum.EmbeddedBrowser
{
	public class BrowserCursor
	{
	}

	public class BrowserInputSettings
	{
		public int scrollSpeed = 120;

		public float doubleClickDelay = 0.5f;
	}
}

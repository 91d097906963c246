// Stand-in for the embedded browser's mouse button flags.
namespace ZenFulcrum.EmbeddedBrowser
{
	[System.Flags]
	public enum MouseButton
	{
		None = 0,
		Left = 0x1,
		Middle = 0x2,
		Right = 0x4,
	}
}

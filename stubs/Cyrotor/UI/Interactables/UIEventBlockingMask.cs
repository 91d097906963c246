// Stand-in for the maker's UI event blocking mask and interactivity identifiers.
using System;

namespace Cyrotor.UI.Interactables
{
	[Flags]
	public enum UIEventBlockingMask
	{
		None = 0,
		PointerMove = 1,
		PointerDown = 2,
		PointerUp = 4,
		LeftMouseDown = 8,
		LeftClick = 16,
		LeftDoubleClick = 32,
		RightButton = 64,
		MiddleButton = 128,
		MouseScroll = 256,
		Keyboard = 512,
		All = 1023,
	}

	public static class InteractivityEventIdentifiers
	{
		public static readonly StaticString LeftClick = new StaticString("LeftClick");

		public static readonly StaticString RightClick = new StaticString("RightClick");

		public static readonly StaticString MouseEnter = new StaticString("MouseEnter");

		public static readonly StaticString MouseLeave = new StaticString("MouseLeave");

		public static readonly StaticString SwitchOn = new StaticString("SwitchOn");

		public static readonly StaticString SwitchOff = new StaticString("SwitchOff");
	}
}

// Stand-in for the maker's UI event blocking mask.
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
}

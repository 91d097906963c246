// Stand-in for the embedded browser's input source interface.
using System.Collections.Generic;
using UnityEngine;

namespace ZenFulcrum.EmbeddedBrowser
{
	public interface IBrowserUI
	{
		bool MouseHasFocus { get; }

		Vector2 MousePosition { get; }

		MouseButton MouseButtons { get; }

		Vector2 MouseScroll { get; }

		bool KeyboardHasFocus { get; }

		List<Event> KeyEvents { get; }

		BrowserCursor BrowserCursor { get; }

		BrowserInputSettings InputSettings { get; }

		void InputUpdate();
	}
}

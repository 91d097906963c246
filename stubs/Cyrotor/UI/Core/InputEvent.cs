// Stand-in for the maker's UI input event.
using Cyrotor.Framework.Input;
using UnityEngine;

namespace Cyrotor.UI
{
	public struct InputEvent
	{
		public EventType Type;

		public InputEventKey Key;

		public MouseButton Button;

		public int CustomData;

		public bool Catched;

		public InputEvent(EventType type, KeyCode key, int customData)
		{
			this.Type = type;
			this.Key = key;
			this.Button = MouseButton.None;
			this.CustomData = customData;
			this.Catched = false;
		}

		public InputEvent(EventType type, MouseButton button, int customData)
		{
			this.Type = type;
			this.Key = KeyCode.None;
			this.Button = button;
			this.CustomData = customData;
			this.Catched = false;
		}

		public enum EventType
		{
			None = 0,
			MouseMove = 1,
			MouseScroll = 2,
			MouseDown = 4,
			MouseUp = 8,
			MouseDoubleClick = 16,
			MouseDrag = 32,
			AxisUpdate = 64,
			KeyDown = 128,
			KeyUp = 256,
			KeyChar = 512,
		}

		public bool IsKeyboardEvent
		{
			get
			{
				return this.Type == EventType.KeyDown || this.Type == EventType.KeyUp || this.Type == EventType.KeyChar;
			}
		}

		public bool IsMouseEvent
		{
			get
			{
				return this.Type != EventType.None && !this.IsKeyboardEvent;
			}
		}

		public bool IsEscapeKey()
		{
			return this.Type == EventType.KeyUp && this.Key == KeyCode.Escape;
		}

		public bool IsExitEvent()
		{
			return this.IsEscapeKey() || this.IsRightClick();
		}

		public bool IsRightClick()
		{
			return this.Type == EventType.MouseUp && this.Button == MouseButton.Right;
		}

		public bool IsLeftClickDown()
		{
			return this.Type == EventType.MouseDown && this.Button == MouseButton.Left;
		}

		public bool IsLeftClickUp()
		{
			return this.Type == EventType.MouseUp && this.Button == MouseButton.Left;
		}
	}
}

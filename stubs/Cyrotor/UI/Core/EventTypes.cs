// Stand-in for the maker's names of the UI input event types.
namespace Cyrotor.UI
{
	public static class EventTypes
	{
		public const InputEvent.EventType None = InputEvent.EventType.None;
		public const InputEvent.EventType MouseMove = InputEvent.EventType.MouseMove;
		public const InputEvent.EventType MouseScroll = InputEvent.EventType.MouseScroll;
		public const InputEvent.EventType MouseDown = InputEvent.EventType.MouseDown;
		public const InputEvent.EventType MouseUp = InputEvent.EventType.MouseUp;
		public const InputEvent.EventType MouseDoubleClick = InputEvent.EventType.MouseDoubleClick;
		public const InputEvent.EventType MouseDrag = InputEvent.EventType.MouseDrag;
		public const InputEvent.EventType AxisUpdate = InputEvent.EventType.AxisUpdate;
		public const InputEvent.EventType KeyDown = InputEvent.EventType.KeyDown;
		public const InputEvent.EventType KeyUp = InputEvent.EventType.KeyUp;
		public const InputEvent.EventType KeyChar = InputEvent.EventType.KeyChar;
	}
}

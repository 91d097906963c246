// Stand-in for the engine's Event.
namespace UnityEngine
{
	/// <summary>
	/// Holds an event's fields as plain settable properties. Unlike Unity's copy, the copy
	/// constructor leaves pressure and displayIndex at their defaults.
	/// </summary>
	public sealed class Event
	{
		public Event()
		{
		}

		public Event(Event other)
		{
			this.type = other.type;
			this.mousePosition = other.mousePosition;
			this.delta = other.delta;
			this.button = other.button;
			this.modifiers = other.modifiers;
			this.keyCode = other.keyCode;
			this.character = other.character;
			this.clickCount = other.clickCount;
			this.commandName = other.commandName;
		}

		public static Event current { get; set; }

		public EventType type { get; set; }
		public EventType rawType => this.type;
		public Vector2 mousePosition { get; set; }
		public Vector2 delta { get; set; }
		public int button { get; set; }
		public EventModifiers modifiers { get; set; }
		public float pressure { get; set; }
		public int clickCount { get; set; }
		public char character { get; set; }
		public string commandName { get; set; } = string.Empty;
		public KeyCode keyCode { get; set; }
		public int displayIndex { get; set; }
		public bool shift => (this.modifiers & EventModifiers.Shift) != 0;
		public bool control => (this.modifiers & EventModifiers.Control) != 0;
		public bool alt => (this.modifiers & EventModifiers.Alt) != 0;
		public bool command => (this.modifiers & EventModifiers.Command) != 0;
		public bool capsLock => (this.modifiers & EventModifiers.CapsLock) != 0;
		public bool numeric => (this.modifiers & EventModifiers.Numeric) != 0;
		public bool functionKey => (this.modifiers & EventModifiers.FunctionKey) != 0;
		public bool isKey => this.type == EventType.KeyDown || this.type == EventType.KeyUp;
		public bool isMouse => this.type == EventType.MouseDown || this.type == EventType.MouseUp || this.type == EventType.MouseMove || this.type == EventType.MouseDrag;
		public bool isScrollWheel => this.type == EventType.ScrollWheel;

		public EventType GetTypeForControl(int controlID)
		{
			return this.type;
		}

		public void Use()
		{
			this.type = EventType.Used;
		}

		/// <summary>
		/// The key string is ignored, unlike Unity, which parses it into keyCode and modifiers.
		/// Only a bare KeyDown comes back.
		/// </summary>
		public static Event KeyboardEvent(string key)
		{
			return new Event { type = EventType.KeyDown };
		}

		public static int GetEventCount()
		{
			return 0;
		}

		public static bool PopEvent(Event outEvent)
		{
			return false;
		}
	}

	public enum EventType
	{
		MouseDown = 0,
		MouseUp = 1,
		MouseMove = 2,
		MouseDrag = 3,
		KeyDown = 4,
		KeyUp = 5,
		ScrollWheel = 6,
		Repaint = 7,
		Layout = 8,
		DragUpdated = 9,
		DragPerform = 10,
		DragExited = 15,
		Ignore = 11,
		Used = 12,
		ValidateCommand = 13,
		ExecuteCommand = 14,
		ContextClick = 16,
		MouseEnterWindow = 20,
		MouseLeaveWindow = 21,
		TouchDown = 30,
		TouchUp = 31,
		TouchMove = 32,
		TouchEnter = 33,
		TouchLeave = 34,
		TouchStationary = 35
	}

	[System.Flags]
	public enum EventModifiers
	{
		None = 0,
		Shift = 1,
		Control = 2,
		Alt = 4,
		Command = 8,
		Numeric = 16,
		CapsLock = 32,
		FunctionKey = 64
	}

	public enum FocusType
	{
		Native = 0,
		Keyboard = 1,
		Passive = 2
	}
}

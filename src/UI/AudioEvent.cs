using Cyrotor;

namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// The names of the audio events that the UI triggers through the audio controllers (an audio
	/// profile maps each name to a sound).
	/// </summary>
	public static class AudioEvent
	{
		/// <summary>
		/// The events of the interactive controls (pointer, clicks, switches, drop lists).
		/// </summary>
		public static class Interactivity
		{
			/// <summary>
			/// The MouseEnter event.
			/// </summary>
			public static readonly StaticString MouseEnter = new StaticString("MouseEnter");

			/// <summary>
			/// The MouseLeave event.
			/// </summary>
			public static readonly StaticString MouseLeave = new StaticString("MouseLeave");

			/// <summary>
			/// The LeftClick event.
			/// </summary>
			public static readonly StaticString LeftClick = new StaticString("LeftClick");

			/// <summary>
			/// The RightClick event.
			/// </summary>
			public static readonly StaticString RightClick = new StaticString("RightClick");

			/// <summary>
			/// The MiddleClick event.
			/// </summary>
			public static readonly StaticString MiddleClick = new StaticString("MiddleClick");

			/// <summary>
			/// The DoubleLeftClick event.
			/// </summary>
			public static readonly StaticString DoubleLeftClick = new StaticString("DoubleLeftClick");

			/// <summary>
			/// The DoubleRightClick event.
			/// </summary>
			public static readonly StaticString DoubleRightClick = new StaticString("DoubleRightClick");

			/// <summary>
			/// The DoubleMiddleClick event.
			/// </summary>
			public static readonly StaticString DoubleMiddleClick = new StaticString("DoubleMiddleClick");

			/// <summary>
			/// The SwitchOn event.
			/// </summary>
			public static readonly StaticString SwitchOn = new StaticString("SwitchOn");

			/// <summary>
			/// The SwitchOff event.
			/// </summary>
			public static readonly StaticString SwitchOff = new StaticString("SwitchOff");

			/// <summary>
			/// The DroplistOpen event.
			/// </summary>
			public static readonly StaticString DroplistOpen = new StaticString("DroplistOpen");

			/// <summary>
			/// The DroplistClose event.
			/// </summary>
			public static readonly StaticString DroplistClose = new StaticString("DroplistClose");

			/// <summary>
			/// The DroplistItemPick event.
			/// </summary>
			public static readonly StaticString DroplistItemPick = new StaticString("DroplistItemPick");
		}

		/// <summary>
		/// The events of a notification banner.
		/// </summary>
		public static class Notification
		{
			/// <summary>
			/// The Show event.
			/// </summary>
			public static readonly StaticString Show = new StaticString("Show");

			/// <summary>
			/// The FirstShow event.
			/// </summary>
			public static readonly StaticString FirstShow = new StaticString("FirstShow");

			/// <summary>
			/// The Hide event.
			/// </summary>
			public static readonly StaticString Hide = new StaticString("Hide");
		}

		/// <summary>
		/// The events of a mandatory item (a task the player must do).
		/// </summary>
		public static class Mandatory
		{
			/// <summary>
			/// The Activate event.
			/// </summary>
			public static readonly StaticString Activate = new StaticString("Activate");

			/// <summary>
			/// The ActivateHighPrio event.
			/// </summary>
			public static readonly StaticString ActivateHighPrio = new StaticString("ActivateHighPrio");

			/// <summary>
			/// The Action event.
			/// </summary>
			public static readonly StaticString Action = new StaticString("Action");
		}
	}
}

using Cyrotor.UI.Interactables;

namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// Names of the sound events that the UI widgets declare in their audio profile and trigger
	/// through their audio controller, grouped by the kind of widget that plays them.
	/// </summary>
	public static class AudioEvent
	{
		/// <summary>
		/// Events of the interactive controls (buttons, toggles, droplists). The ones the framework's
		/// responders send are the framework's own identifiers, so the profile matches what they trigger.
		/// </summary>
		public static class Interactivity
		{
			/// <summary>The pointer enters the control.</summary>
			public static readonly StaticString MouseEnter = InteractivityEventIdentifiers.MouseEnter;

			/// <summary>The pointer leaves the control.</summary>
			public static readonly StaticString MouseLeave = InteractivityEventIdentifiers.MouseLeave;

			/// <summary>A left click on the control.</summary>
			public static readonly StaticString LeftClick = InteractivityEventIdentifiers.LeftClick;

			/// <summary>A left double click on the control.</summary>
			public static readonly StaticString DoubleLeftClick = new StaticString("DoubleLeftClick");

			/// <summary>A middle click on the control.</summary>
			public static readonly StaticString MiddleClick = new StaticString("MiddleClick");

			/// <summary>A middle double click on the control.</summary>
			public static readonly StaticString DoubleMiddleClick = new StaticString("DoubleMiddleClick");

			/// <summary>A right click on the control.</summary>
			public static readonly StaticString RightClick = InteractivityEventIdentifiers.RightClick;

			/// <summary>A right double click on the control.</summary>
			public static readonly StaticString DoubleRightClick = new StaticString("DoubleRightClick");

			/// <summary>A toggle is switched on.</summary>
			public static readonly StaticString SwitchOn = InteractivityEventIdentifiers.SwitchOn;

			/// <summary>A toggle is switched off.</summary>
			public static readonly StaticString SwitchOff = InteractivityEventIdentifiers.SwitchOff;

			/// <summary>A droplist opens.</summary>
			public static readonly StaticString DroplistOpen = new StaticString("DroplistOpen");

			/// <summary>A droplist closes.</summary>
			public static readonly StaticString DroplistClose = new StaticString("DroplistClose");

			/// <summary>An item of a droplist is picked.</summary>
			public static readonly StaticString DroplistItemPick = new StaticString("DroplistItemPick");
		}

		/// <summary>
		/// Events of the mandatory banner's items.
		/// </summary>
		public static class Mandatory
		{
			/// <summary>A mandatory becomes active.</summary>
			public static readonly StaticString Activate = new StaticString("MandatoryActivate");

			/// <summary>The mandatory of highest priority becomes active.</summary>
			public static readonly StaticString ActivateHighPrio = new StaticString("MandatoryActivateHighPrio");

			/// <summary>The player acts on a mandatory.</summary>
			public static readonly StaticString Action = new StaticString("MandatoryAction");
		}

		/// <summary>
		/// Events of the notification banner's items.
		/// </summary>
		public static class Notification
		{
			/// <summary>A notification not read yet is shown.</summary>
			public static readonly StaticString FirstShow = new StaticString("NotificationFirstShow");

			/// <summary>A notification already read is shown again.</summary>
			public static readonly StaticString Show = new StaticString("NotificationShow");

			/// <summary>A notification is hidden.</summary>
			public static readonly StaticString Hide = new StaticString("NotificationHide");
		}
	}
}

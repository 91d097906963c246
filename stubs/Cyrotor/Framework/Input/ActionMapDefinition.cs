// Stand-in for the framework's input action map with its key bindings.
using System;
using UnityEngine;

namespace Cyrotor.Framework.Input
{
	public class ActionMapDefinition : DatatableElement
	{
		public Accessibility Accessibility;

		public KeyBinding[] KeyBindings = new KeyBinding[0];

		[Serializable]
		public struct KeyBinding
		{
			public StaticString ActionName;

			public KeyCode KeyCode;

			public Modifiers Modifiers;

			public KeyCode AltKeyCode;

			public Modifiers AltModifiers;

			public KeyCode JoystickKeyCode;

			public int MouseGrabButtonIndex;
		}
	}
}

/*
 * Plain value record of one override: which action, which device type, and which key with which
 * modifiers. ToString prints it as "action (type): key" using the localized key text, or prints
 * "<None>" for an empty binding.
 */
using System.Text;
using Cyrotor.Framework.Input;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.UI.Helpers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public struct Rebinding
	{
		private static StringBuilder tmpStringBuilder = new StringBuilder();

		public InputAction Action;

		public BindingType Type;

		public KeyCode KeyCode;

		public Modifiers Modifiers;

		public override string ToString()
		{
			if (Type == BindingType.None)
			{
				// An empty binding has no meaningful key, so the key code and modifiers are not
				// read at all.
				return "<None>";
			}
			string text = InputUtils.LocalizeKeyCombination(KeyCode, Modifiers);
			return $"{Action.ToActionName()} ({Type}): {text}";
		}
	}
}

/*
 * Marks a static shortcut method with its shortcut ID and an action-name format whose {0} receives
 * the ID's name.
 */
using System;
namespace Cyrotor.Mercury.Presentation
{
	[AttributeUsage(AttributeTargets.Method)]
	public class PresentationShortcutAttribute : Attribute
	{
		public PresentationGameShortcut ShortcutID;

		public string ActionNameFormat;

		public PresentationShortcutAttribute(PresentationGameShortcut presentationGameShortcut, string actionNameFormat = "Presentation.Game.{0}")
		{
			ShortcutID = presentationGameShortcut;
			ActionNameFormat = actionNameFormat;
		}
	}
}

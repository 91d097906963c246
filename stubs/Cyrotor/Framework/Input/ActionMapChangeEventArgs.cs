// Stand-in for the framework's action map change event.
using System;

namespace Cyrotor.Framework.Input
{
	public enum ActionMapChangeAction
	{
		Added,
		Removed
	}

	public class ActionMapChangeEventArgs : EventArgs
	{
		public ActionMapChangeEventArgs(ActionMapChangeAction action, StaticString actionMapName)
		{
			this.Action = action;
			this.ActionMapName = actionMapName;
		}

		public ActionMapChangeAction Action { get; }

		public StaticString ActionMapName { get; }
	}
}

// Stand-in for the maker's UI mouse catcher responder: catches the mouse events it is given.
using Cyrotor.UI.Interactables;

namespace Cyrotor.UI.Input
{
	public class UIMouseCatcherResponder : IUIResponder
	{
		public UIMouseCatcherResponder(UIMouseCatcher mouseCatcher)
		{
			this.MouseCatcher = mouseCatcher;
		}

		public UIMouseCatcher MouseCatcher { get; }

		public virtual bool TryCatchEvent(ref InputEvent inputEvent)
		{
			if (inputEvent.IsMouseEvent)
			{
				inputEvent.Catched = true;
				return true;
			}

			return false;
		}
	}
}

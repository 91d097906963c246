// Stand-in for the maker's UI mouse catcher: an area whose responder takes the mouse events.
using Cyrotor.UI.Interactables;

namespace Cyrotor.UI.Input
{
	public class UIMouseCatcher : UIInteractable
	{
		private IUIResponder responder;

		public IUIResponder Responder
		{
			get
			{
				if (this.responder == null)
				{
					this.responder = this.InstantiateResponder();
				}

				return this.responder;
			}
		}

		public override bool TryCatchEvent(ref InputEvent inputEvent, UnityEngine.Vector2 mouseScreenPosition)
		{
			return this.IsInteractive && this.Responder.TryCatchEvent(ref inputEvent);
		}

		protected virtual IUIResponder InstantiateResponder()
		{
			return new UIMouseCatcherResponder(this);
		}
	}
}

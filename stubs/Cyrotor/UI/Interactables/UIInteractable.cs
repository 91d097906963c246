// Stand-in for the maker's UI interactable component.
using UnityEngine;

namespace Cyrotor.UI.Interactables
{
	public class UIInteractable : UIComponent, IUIInteractable
	{
		ref UIStamp IUIInteractable.Stamp
		{
			get
			{
				return ref this.Stamp;
			}
		}

		public bool IsInteractive
		{
			get
			{
				return this.enabled && (this.UITransform == null || (this.UITransform.InteractiveGlobally && this.UITransform.VisibleGlobally));
			}
		}

		public virtual bool TryCatchEvent(ref InputEvent inputEvent, Vector2 screenPosition)
		{
			if (!this.IsInteractive)
			{
				return false;
			}

			return this.CatchEvent(ref inputEvent, screenPosition);
		}

		protected virtual bool CatchEvent(ref InputEvent inputEvent, Vector2 screenPosition)
		{
			return false;
		}

		protected virtual void OnReactivityChanged(ref UIReactivityState reactivityState, bool instant)
		{
		}
	}
}

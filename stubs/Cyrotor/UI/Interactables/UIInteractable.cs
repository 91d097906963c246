// Stand-in for the maker's UI interactable component.
using UnityEngine;

namespace Cyrotor.UI.Interactables
{
	public class UIInteractable : UIComponent, IUIInteractable
	{
		public bool IsVisible
		{
			get
			{
				return this.enabled && (this.UITransform == null || this.UITransform.VisibleGlobally);
			}
		}

		public bool IsInteractive
		{
			get
			{
				return this.IsVisible && (this.UITransform == null || this.UITransform.InteractiveGlobally);
			}
		}

		public virtual bool IsMask
		{
			get
			{
				return false;
			}
		}

		public virtual bool Contains(Vector2 pointPosition)
		{
			return this.UITransform != null && this.UITransform.Contains(pointPosition);
		}

		public bool TryCatchEvent(ref InputEvent inputEvent)
		{
			return this.TryCatchEvent(ref inputEvent, UIInteractivityManager.Instance.GetMousePosition());
		}

		public virtual bool TryCatchEvent(ref InputEvent inputEvent, Vector2 mouseScreenPosition)
		{
			return false;
		}

		protected virtual void OnReactivityChanged(ref UIReactivityState reactivityState, bool instant)
		{
		}
	}
}

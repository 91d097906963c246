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

		public static bool IsContainedWithinInscribedEllipse(UITransform transform, Vector2 position)
		{
			if (transform == null)
			{
				return false;
			}

			Rect rect = transform.GlobalRect;
			if (rect.width <= 0f || rect.height <= 0f)
			{
				return false;
			}

			float dx = (position.x - (rect.x + (rect.width * 0.5f))) / (rect.width * 0.5f);
			float dy = (position.y - (rect.y + (rect.height * 0.5f))) / (rect.height * 0.5f);
			return (dx * dx) + (dy * dy) <= 1f;
		}

		public bool TryCatchEvent(ref InputEvent inputEvent)
		{
			return this.TryCatchEvent(ref inputEvent, UIInteractivityManager.Instance.GetMousePosition());
		}

		public virtual bool TryCatchEvent(ref InputEvent inputEvent, Vector2 mouseScreenPosition)
		{
			return false;
		}

		protected override void OnReactivityChanged(ref UIReactivityState reactivityState, bool instant)
		{
		}
	}
}

// Stand-in for the maker's UI interactable interface.
using UnityEngine;

namespace Cyrotor.UI.Interactables
{
	public interface IUIInteractable
	{
		UITransform UITransform { get; }

		bool IsVisible { get; }

		bool IsInteractive { get; }

		bool IsMask { get; }

		bool Loaded { get; }

		void LoadIfNecessary();

		UITransform GetUITransform();

		UITooltip GetTooltip();

		T Appendix<T>() where T : Component;

		bool Contains(Vector2 pointPosition);

		bool TryCatchEvent(ref InputEvent inputEvent);

		bool TryCatchEvent(ref InputEvent inputEvent, Vector2 mouseScreenPosition);
	}
}

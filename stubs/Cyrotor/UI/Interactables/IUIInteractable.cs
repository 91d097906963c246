// Stand-in for the maker's UI interactable interface.
namespace Cyrotor.UI.Interactables
{
	public interface IUIInteractable
	{
		UITransform UITransform { get; }

		ref UIStamp Stamp { get; }

		bool IsInteractive { get; }

		bool Loaded { get; }

		void LoadIfNecessary();

		UITransform GetUITransform();

		UITooltip GetTooltip();

		T Appendix<T>() where T : UnityEngine.Component;

		bool TryCatchEvent(ref InputEvent inputEvent, UnityEngine.Vector2 screenPosition);
	}
}

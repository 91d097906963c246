// Stand-in for the maker's UI reactivity state of an interactable.
namespace Cyrotor.UI.Interactables
{
	public struct UIReactivityState
	{
		public StaticString Key;

		public bool Hovered;

		public bool Pressed;

		public bool Interactive;
	}
}

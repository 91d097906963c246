// Stand-in for the maker's UI interactivity event identifiers.
namespace Cyrotor.UI.Interactables
{
	public static class InteractivityEventIdentifiers
	{
		public static readonly StaticString LeftClick = new StaticString("LeftClick");

		public static readonly StaticString RightClick = new StaticString("RightClick");

		public static readonly StaticString MouseEnter = new StaticString("MouseEnter");

		public static readonly StaticString MouseLeave = new StaticString("MouseLeave");

		public static readonly StaticString SwitchOn = new StaticString("SwitchOn");

		public static readonly StaticString SwitchOff = new StaticString("SwitchOff");
	}
}

// Stand-in for the maker's UI toggle with an unspecified third state.
namespace Cyrotor.UI.Interactables
{
	public class UIThreeStatesToggle : UIToggle
	{
		public bool Unspecified { get; set; }
	}
}

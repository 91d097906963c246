// Stand-in for the maker's UI animation component.
namespace Cyrotor.UI.Animations
{
	public class UIAnimationComponent : UIComponent
	{
		public float Duration { get; set; } = 1f;
	}
}

// Stand-in for the maker's UI animation component: holds its animation controller.
namespace Cyrotor.UI.Animations
{
	public class UIAnimationComponent : UIComponent, IUIAnimationControllerOwner
	{
		private readonly UIAnimationController controller = new UIAnimationController();

		public float Duration { get; set; } = 1f;

		public UIAnimationController Controller
		{
			get
			{
				return this.controller;
			}
		}

		public UIAnimationController AnimationController
		{
			get
			{
				return this.controller;
			}
		}
	}
}

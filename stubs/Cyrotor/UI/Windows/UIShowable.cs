// Stand-in for the maker's UI showable component with show and hide animators.
using Cyrotor.UI.Animations;
using Cyrotor.UI.Animations.Scene;

namespace Cyrotor.UI.Windows
{
	public class UIShowable : UIAbstractShowable, IUIAnimationControllerOwner
	{
		private readonly UIAnimationController animationController = new UIAnimationController();

		public UIAnimationController AnimationController
		{
			get
			{
				return this.animationController;
			}
		}

		public UIAnimatorComponent ShowAnimator { get; set; }

		public UIAnimatorComponent HideAnimator { get; set; }

		public virtual void SpecificUpdate()
		{
		}
	}
}

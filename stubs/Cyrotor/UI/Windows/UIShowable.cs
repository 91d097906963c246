// Stand-in for the maker's UI showable component with show and hide animators (on its object, made when first asked for).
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

		private UIAnimatorComponent showAnimator;

		private UIAnimatorComponent hideAnimator;

		public UIAnimatorComponent ShowAnimator
		{
			get
			{
				return this.showAnimator ?? (this.showAnimator = this.gameObject.AddComponent<UIAnimatorComponent>());
			}

			set
			{
				this.showAnimator = value;
			}
		}

		public UIAnimatorComponent HideAnimator
		{
			get
			{
				return this.hideAnimator ?? (this.hideAnimator = this.gameObject.AddComponent<UIAnimatorComponent>());
			}

			set
			{
				this.hideAnimator = value;
			}
		}

		public virtual void SpecificUpdate()
		{
		}
	}
}

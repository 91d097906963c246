// Stand-in for the maker's UI showable component with show and hide animators: the first and the second animator on its object (made when first asked for), so an instance of a prefab has the prefab's.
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
				return this.showAnimator ?? (this.showAnimator = this.FindAnimator(0, true));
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
				return this.hideAnimator ?? (this.hideAnimator = this.FindAnimator(1, true));
			}

			set
			{
				this.hideAnimator = value;
			}
		}

		public virtual void SpecificUpdate()
		{
		}

		internal override void PlayAnimation(bool show)
		{
			UIAnimatorComponent animator = show ? this.showAnimator ?? this.FindAnimator(0, false) : this.hideAnimator ?? this.FindAnimator(1, false);
			if (animator != null)
			{
				animator.Play();
			}
		}

		private UIAnimatorComponent FindAnimator(int index, bool make)
		{
			UIAnimatorComponent[] animators = this.GetComponents<UIAnimatorComponent>();
			if (index < animators.Length)
			{
				return animators[index];
			}

			if (!make)
			{
				return null;
			}

			for (int count = animators.Length; count < index; count++)
			{
				this.gameObject.AddComponent<UIAnimatorComponent>();
			}

			return this.gameObject.AddComponent<UIAnimatorComponent>();
		}
	}
}

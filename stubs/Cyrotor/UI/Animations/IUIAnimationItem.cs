// Stand-in for the maker's UI animation item interfaces.
namespace Cyrotor.UI.Animations
{
	public interface IUIAnimationItem
	{
		StaticString Identifier { get; }

		UIComponent Target { get; }

		IUIAnimationInterpolator Interpolator { get; }

		void SetMin<TValue>(TValue value);

		void SetMax<TValue>(TValue value);
	}

	public interface IUIAnimationItem<T> : IUIAnimationItem
	{
		T Min { get; set; }

		T Max { get; set; }
	}

	public interface IUIAnimationInterpolator
	{
	}

	public interface IUIAnimationItemsCollection
	{
		void Add<TTarget, TValue>(MutatorSet<TTarget, TValue> mutatorSet);
	}

	public interface IUIAnimationTarget
	{
		void CreateAnimationItems(IUIAnimationItemsCollection animationItemsCollection);
	}

	public interface IUIAnimationController
	{
		T FindItem<T>(UIComponent target = null) where T : class, IUIAnimationItem;
	}

	public interface IUIAnimationControllerOwner
	{
		UIAnimationController AnimationController { get; }
	}
}

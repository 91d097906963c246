// Stand-in for the maker's UI animation item interfaces.
namespace Cyrotor.UI.Animations
{
	public interface IUIAnimationItem
	{
		StaticString Identifier { get; }

		UIComponent Target { get; }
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
		void Add(IUIAnimationItem item);
	}

	public interface IUIAnimationTarget
	{
		void CreateAnimationItems(IUIAnimationItemsCollection animationItemsCollection);
	}

	public interface IUIAnimationControllerOwner
	{
	}
}

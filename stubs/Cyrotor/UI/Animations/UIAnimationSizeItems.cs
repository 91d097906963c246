// Stand-in for the maker's UI animation items on a transform's height and width.
namespace Cyrotor.UI.Animations
{
	public class UIAnimationHeightItem : UIAnimationItem<float>
	{
		public UIAnimationHeightItem(UIComponent target)
			: base(new StaticString("Height"), target)
		{
		}
	}

	public class UIAnimationWidthItem : UIAnimationItem<float>
	{
		public UIAnimationWidthItem(UIComponent target)
			: base(new StaticString("Width"), target)
		{
		}
	}
}

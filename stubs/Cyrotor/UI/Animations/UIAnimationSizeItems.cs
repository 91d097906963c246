// Stand-in for the maker's UI animation items on a transform's height and width.
namespace Cyrotor.UI.Animations
{
	public class UIAnimationHeightItem : UIAnimationItem<float>
	{
		public UIAnimationHeightItem(UIComponent target)
			: base(new StaticString("Height"), target)
		{
		}

		public UIAnimationHeightItem Interpolator
		{
			get
			{
				return this;
			}
		}
	}

	public class UIAnimationWidthItem : UIAnimationItem<float>
	{
		public UIAnimationWidthItem(UIComponent target)
			: base(new StaticString("Width"), target)
		{
		}

		public UIAnimationWidthItem Interpolator
		{
			get
			{
				return this;
			}
		}
	}
}

// Stand-in for the maker's UI animation item on a transform's width.
namespace Cyrotor.UI.Animations
{
	public class UIAnimationWidthItem : UIAnimationItem<float>
	{
		public UIAnimationWidthItem(UIComponent target)
			: base(new StaticString("Width"), target)
		{
		}

		public new UIAnimationWidthItem Interpolator
		{
			get
			{
				return this;
			}
		}
	}
}

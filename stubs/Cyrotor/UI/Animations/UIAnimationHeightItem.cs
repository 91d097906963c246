// Stand-in for the maker's UI animation item on a transform's height.
namespace Cyrotor.UI.Animations
{
	public class UIAnimationHeightItem : UIAnimationItem<float>
	{
		public UIAnimationHeightItem(UIComponent target)
			: base(new StaticString("Height"), target)
		{
		}

		public new UIAnimationHeightItem Interpolator
		{
			get
			{
				return this;
			}
		}
	}
}

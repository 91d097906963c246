// Stand-in for the maker's UI animation item: a named value range on a target.
namespace Cyrotor.UI.Animations
{
	public class UIAnimationItem<T> : IUIAnimationItem<T>, IUIAnimationInterpolator
	{
		public UIAnimationItem(StaticString identifier, UIComponent target)
		{
			this.Identifier = identifier;
			this.Target = target;
		}

		public StaticString Identifier { get; }

		public UIComponent Target { get; }

		public IUIAnimationInterpolator Interpolator
		{
			get
			{
				return this;
			}
		}

		public T Min { get; set; }

		public T Max { get; set; }

		public void SetMin<TValue>(TValue value)
		{
			this.Min = (T)(object)value;
		}

		public void SetMax<TValue>(TValue value)
		{
			this.Max = (T)(object)value;
		}
	}
}

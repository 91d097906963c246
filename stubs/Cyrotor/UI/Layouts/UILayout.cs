// Stand-in for the maker's UI layout base: arranges the visible children of its transform.
namespace Cyrotor.UI.Layouts
{
	public class UILayout : UIComponent
	{
		public void ArrangeChildren()
		{
			if (this.UITransform != null)
			{
				this.Arrange(this.UITransform.Children.ToArray());
			}
		}

		protected virtual void Arrange(UITransform[] children)
		{
		}
	}

	public enum Orientation
	{
		Horizontal,
		Vertical,
	}
}

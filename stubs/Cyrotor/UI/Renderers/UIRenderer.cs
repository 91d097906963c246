// Stand-in for the maker's UI renderer: Render is called with a drawer that draws nothing.
using Cyrotor.UI.Styles.Scene;

namespace Cyrotor.UI
{
	public class UIRenderer : UIIndexedComponent
	{
		public UIStyleController StyleController;

		public void RenderNow(UIPrimitiveDrawer drawer)
		{
			this.Render(drawer);
		}

		protected virtual void Render(UIPrimitiveDrawer drawer)
		{
		}

		protected override void OnTransformGlobalPositionChanged()
		{
		}
	}
}

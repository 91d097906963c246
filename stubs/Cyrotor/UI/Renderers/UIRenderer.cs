// Stand-in for the maker's UI renderer: Render is called with a drawer that draws nothing.
namespace Cyrotor.UI
{
	public class UIRenderer : UIIndexedComponent
	{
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

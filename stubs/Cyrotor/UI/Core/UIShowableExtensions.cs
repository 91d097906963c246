// Stand-in for the maker's UI showable extensions: showing with or without the animation.
namespace Cyrotor.UI
{
	public static class UIShowableExtensions
	{
		public static void Show(this UIAbstractShowable showable, bool animated)
		{
			showable.Show(!animated);
		}
	}
}

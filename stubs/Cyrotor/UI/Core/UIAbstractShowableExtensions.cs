// Stand-in for the maker's UI showable: the forms of showing and hiding that name their option otherwise.
namespace Cyrotor.UI
{
	public static class UIAbstractShowableExtensions
	{
		public static void Show(this UIAbstractShowable showable, bool doInstantly)
		{
			showable.Show(doInstantly);
		}

		public static void Hide(this UIAbstractShowable showable, bool doInstantly)
		{
			showable.Hide(doInstantly);
		}
	}
}

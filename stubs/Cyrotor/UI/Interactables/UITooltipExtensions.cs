// Stand-in for the maker's UI tooltip: the form of its unbinding that names its option otherwise.
namespace Cyrotor.UI.Interactables
{
	public static class UITooltipExtensions
	{
		public static void Unbind(this UITooltip tooltip, bool fade)
		{
			tooltip.Unbind(fade);
		}
	}
}

// Stand-in for the maker's UI tooltip: the forms of its unbinding that name their option otherwise.
namespace Cyrotor.UI.Interactables
{
	public static class UITooltipExtensions
	{
		public static void Unbind(this UITooltip tooltip, bool fade)
		{
			tooltip.Unbind(fade);
		}

		public static void Unbind<TTooltip>(this TTooltip tooltip, bool destroy) where TTooltip : UITooltip
		{
			tooltip.Unbind();
		}
	}

	public static class UITooltipContentExtensions
	{
		public static void Unbind(this UITooltip tooltip, bool reload)
		{
			tooltip.Unbind();
			if (reload)
			{
				tooltip.OnContentChanged();
			}
		}
	}
}

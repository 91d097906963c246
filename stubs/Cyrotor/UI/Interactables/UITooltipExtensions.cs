// Stand-in for the maker's tooltip extensions: unbinding with the content reloaded or the tooltip destroyed.
namespace Cyrotor.UI.Interactables
{
	public static class UITooltipExtensions
	{
		public static void Unbind(this UITooltip tooltip, bool reload)
		{
			tooltip.Unbind();
			if (reload)
			{
				tooltip.OnContentChanged();
			}
		}

		public static void Unbind<TTooltip>(this TTooltip tooltip, bool destroy) where TTooltip : UITooltip
		{
			tooltip.Unbind();
		}
	}
}

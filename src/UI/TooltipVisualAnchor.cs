/*
 * Tooltip visual anchor position: none, top or bottom.
 */
namespace Cyrotor.Mercury.UI
{
	public enum TooltipVisualAnchor
	{
		None,
		Top,
		Bottom
	}
}

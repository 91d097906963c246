/*
 * Collapsed and Expanded, each with a transitional Collapsing or Expanding state, plus Invalid as
 * the zero default.
 */
namespace Cyrotor.Mercury.UI
{
	public enum UIExpandState
	{
		Invalid,
		Collapsed,
		Collapsing,
		Expanded,
		Expanding
	}
}

/*
 * Contract that maps item and line indices to rows and to pin root transforms, and exposes a
 * temporary parent transform.
 */
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI
{
	public interface IPinsWindow
	{
		UITransform TempParent { get; }

		int GetRowIndexForPreAllocation(int itemIndex);

		int ClampRowIndex(int lineIndex);

		UITransform GetPinsRoot(int lineIndex);
	}
}

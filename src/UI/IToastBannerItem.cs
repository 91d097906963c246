/*
 * Contract for a toast banner item that ticks, reports its height and whether it can be released,
 * and unbinds.
 */
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI
{
	public interface IToastBannerItem
	{
		float PreferredHeight { get; }

		bool IsReleasable { get; }

		void Tick();

		void Unbind();
	}
}

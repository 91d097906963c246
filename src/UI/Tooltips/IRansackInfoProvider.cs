/*
 * Exposes one read-only ransack info value from the interop namespace.
 */
using Cyrotor.Mercury.Interop;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public interface IRansackInfoProvider
	{
		RansackInfo RansackInfo { get; }
	}
}

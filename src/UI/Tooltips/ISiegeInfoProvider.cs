/*
 * Exposes one read-only siege info value from the interop namespace.
 */
using Cyrotor.Mercury.Interop;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public interface ISiegeInfoProvider
	{
		SiegeInfo SiegeInfo { get; }
	}
}

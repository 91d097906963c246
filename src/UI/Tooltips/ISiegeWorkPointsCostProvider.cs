/*
 * Exposes a siege work points cost as one read-only fixed-point value.
 */
using Cyrotor;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public interface ISiegeWorkPointsCostProvider
	{
		FixedPoint SiegeWorkPointsCost { get; }
	}
}

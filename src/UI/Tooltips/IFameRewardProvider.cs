/*
 * Exposes a single read-only fixed-point fame reward for implementers to supply.
 */
using Cyrotor;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public interface IFameRewardProvider
	{
		FixedPoint FameReward { get; }
	}
}

/*
 * Exposes three read-only fixed-point fame values: the score at era start, the current score and
 * the threshold.
 */
using Cyrotor;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public interface IFameProgressProvider
	{
		FixedPoint FameScoreAtEraStart { get; }

		FixedPoint FameScore { get; }

		FixedPoint FameThreshold { get; }
	}
}

/*
 * Identifies a minor and a major empire by index, with a fixed-point maximum relation score.
 */
using Cyrotor;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public interface IMinorRelationProvider
	{
		int MinorEmpireIndex { get; }

		int MajorEmpireIndex { get; }

		FixedPoint MaximumRelationScore { get; }
	}
}

/*
 * Exposes two read-only arrays: ranked major empire patrons as ints, and patronage relations with
 * majors.
 */
using Cyrotor.Mercury.Interop;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public interface IMinorPatronageScoresProvider
	{
		int[] RankedMajorEmpirePatrons { get; }

		PatronageRelationWithMajor[] PatronageRelationWithMajors { get; }
	}
}

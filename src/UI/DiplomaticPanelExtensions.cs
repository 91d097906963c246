using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// Reaches a diplomatic panel's tab failures from a read-only relation summary. It is an
	/// extension because a member may not differ from <see cref="IDiplomaticPanel.ComputeTabsFailures"/>
	/// by in against ref alone.
	/// </summary>
	public static class DiplomaticPanelExtensions
	{
		/// <summary>
		/// The panel reads a copy of the relation summary, so the caller's summary stays untouched.
		/// </summary>
		public static UIFailureFlags ComputeTabsFailures(this IDiplomaticPanel panel, in DiplomaticRelationSummaryInfo relationSummary)
		{
			DiplomaticRelationSummaryInfo relationSummaryCopy = relationSummary;
			return panel.ComputeTabsFailures(ref relationSummaryCopy);
		}
	}
}

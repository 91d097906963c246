using System;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// The UI mapper of a section of the constructions panel: its place among the sections and
	/// the settlement statuses it shows for.
	/// </summary>
	public class ConstructibleSectionUIMapper : UIMapper
	{
		/// <summary>
		/// Sections are ordered by increasing sort priority.
		/// </summary>
		public int SortPriority { get; set; }

		/// <summary>
		/// The settlement statuses for which the section shows.
		/// </summary>
		public SettlementStatuses[] ShownForTheseSettlementStatuses { get; set; } = Array.Empty<SettlementStatuses>();
	}
}

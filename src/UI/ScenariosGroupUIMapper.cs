using System.Collections.Generic;
using Cyrotor.Mercury.Data.Scenario;
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// The UI mapper of a group of scenarios: the scenarios it offers.
	/// </summary>
	public class ScenariosGroupUIMapper : UIMapper
	{
		/// <summary>
		/// The scenarios of the group.
		/// </summary>
		public List<GameScenarioDefinition> ValidScenarios { get; set; } = new List<GameScenarioDefinition>();

		/// <summary>
		/// The place of the group in the menu: groups are shown in ascending order.
		/// </summary>
		public int SortingIndex;
	}
}

// Stand-in for the game's scenario settings of narrative events.
using Cyrotor.Mercury.Data.Simulation;

namespace Cyrotor.Mercury.Data.Scenario
{
	/// <summary>
	/// Both checks accept any definition that is not null.
	/// </summary>
	public class NarrativeEventSettings
	{
		public bool IsNarrativeEventCategoryValid(NarrativeEventCategoryDefinition narrativeEventCategoryDefinition)
		{
			return narrativeEventCategoryDefinition != null;
		}

		public bool IsNarrativeEventValid(NarrativeEventDefinition narrativeEventDefinition)
		{
			return narrativeEventDefinition != null;
		}
	}
}

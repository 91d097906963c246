/*
 * Pairs a narrative event choice with a description string, both read-only.
 */
using Cyrotor.Mercury.Data.Simulation;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public interface INarrativeEventChoiceProvider
	{
		string Description { get; }

		NarrativeEventChoice NarrativeEventChoice { get; }
	}
}

/*
 * Exposes one read-only pollution definition for consumers to read.
 */
using Cyrotor.Mercury.Data.Simulation;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public interface IPollutionDefinitionProvider
	{
		PollutionDefinition PollutionDefinition { get; }
	}
}

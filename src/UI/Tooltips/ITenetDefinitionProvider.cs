/*
 * Exposes one read-only tenet definition for consumers to read.
 */
using Cyrotor.Mercury.Data.Simulation;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public interface ITenetDefinitionProvider
	{
		TenetDefinition TenetDefinition { get; }
	}
}

/*
 * Exposes one read-only resource definition for consumers to read.
 */
using Cyrotor.Mercury.Data.Simulation;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public interface IResourceDefinitionProvider
	{
		ResourceDefinition ResourceDefinition { get; }
	}
}

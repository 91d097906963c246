/*
 * Exposes one read-only resource type for consumers to read.
 */
using Cyrotor.Mercury.Data.Simulation;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public interface IResourceTypeProvider
	{
		ResourceType ResourceType { get; }
	}
}

/*
 * Identifies a siege through a read-only simulation entity GUID.
 */
using Cyrotor.Mercury.Simulation;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public interface ISiegeGUIDProvider
	{
		SimulationEntityGUID SiegeGUID { get; }
	}
}

/*
 * Identifies a unit through a read-only simulation entity GUID.
 */
using Cyrotor.Mercury.Simulation;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public interface IUnitGUIDProvider
	{
		SimulationEntityGUID UnitGUID { get; }
	}
}

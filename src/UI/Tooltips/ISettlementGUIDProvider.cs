/*
 * Identifies a settlement through a read-only simulation entity GUID.
 */
using Cyrotor.Mercury.Simulation;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public interface ISettlementGUIDProvider
	{
		SimulationEntityGUID SettlementGUID { get; }
	}
}

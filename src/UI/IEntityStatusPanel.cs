/*
 * Exposes a status panel's tooltip anchor and the GUID of its simulation entity.
 */
using Cyrotor.Mercury.Simulation;
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI
{
	public interface IEntityStatusPanel
	{
		UITransform TooltipAnchor { get; }

		SimulationEntityGUID EntityGUID { get; }
	}
}

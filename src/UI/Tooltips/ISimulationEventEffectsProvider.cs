/*
 * Exposes an array of simulation event effects through one read-only property.
 */
using Cyrotor.Mercury.Data.Simulation;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public interface ISimulationEventEffectsProvider
	{
		SimulationEventEffect[] SimulationEventEffects { get; }
	}
}

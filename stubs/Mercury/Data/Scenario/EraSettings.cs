// Stand-in for the game's scenario settings of eras.
using Cyrotor.Mercury.Data.Simulation;

namespace Cyrotor.Mercury.Data.Scenario
{
	public class EraSettings
	{
		public bool EnableEraTransition = true;

		public bool IsEraTransitionValidFor(EraDefinition eraDefinition)
		{
			return this.EnableEraTransition;
		}
	}
}

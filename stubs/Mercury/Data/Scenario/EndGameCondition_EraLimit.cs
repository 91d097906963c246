// Stand-in for the game's data end game condition that ends a scenario at an era.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Scenario
{
	public class EndGameCondition_EraLimit : EndGameCondition
	{
		public enum TriggerTypes
		{
			EraTransition = 0,
		}

		public TriggerTypes Trigger;

		public DatatableElementReference EndingEraReference;
	}
}

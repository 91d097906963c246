// Stand-in for the game's data SquadronPinsSubsetConfigDefinition.
namespace Cyrotor.Mercury.Data.UI
{
	public class SquadronPinsSubsetConfigDefinition : Cyrotor.Mercury.Data.UI.PinsSubsetConfigDefinition
	{
		public float MyActiveSquadron;
		public float MyExhaustedSquadron;
		public float OtherActiveSquadron;
		public float OtherExhaustedSquadron;
	}
}

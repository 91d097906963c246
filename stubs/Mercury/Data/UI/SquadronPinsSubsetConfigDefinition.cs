// Stand-in for the game's data SquadronPinsSubsetConfigDefinition.
namespace Cyrotor.Mercury.Data.UI
{
	public class SquadronPinsSubsetConfigDefinition : Cyrotor.Mercury.Data.UI.PinsSubsetConfigDefinition
	{
		public dynamic MyActiveSquadron;
		public float MyExhaustedSquadron;
		public dynamic OtherActiveSquadron;
		public dynamic OtherExhaustedSquadron;
	}
}

// Stand-in for the game's data ArmyPinsSubsetConfigDefinition.
namespace Cyrotor.Mercury.Data.UI
{
	public class ArmyPinsSubsetConfigDefinition : Cyrotor.Mercury.Data.UI.PinsSubsetConfigDefinition
	{
		public float MyActiveArmy;
		public float MyExhaustedArmy;
		public float OtherActiveArmy;
		public float OtherExhaustedArmy;
	}
}

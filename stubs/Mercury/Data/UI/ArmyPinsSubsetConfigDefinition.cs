// Stand-in for the game's data ArmyPinsSubsetConfigDefinition.
namespace Cyrotor.Mercury.Data.UI
{
	public class ArmyPinsSubsetConfigDefinition : Cyrotor.Mercury.Data.UI.PinsSubsetConfigDefinition
	{
		public dynamic MyActiveArmy;
		public float MyExhaustedArmy;
		public dynamic OtherActiveArmy;
		public dynamic OtherExhaustedArmy;
	}
}

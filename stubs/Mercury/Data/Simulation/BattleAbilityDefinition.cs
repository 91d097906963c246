// Stand-in for the game's data BattleAbilityDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class BattleAbilityDefinition : Cyrotor.Mercury.Data.OdinDatatableElement
	{
	}
}

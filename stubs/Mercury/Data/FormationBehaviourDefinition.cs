// Stand-in for the game's data FormationBehaviourDefinition.
namespace Cyrotor.Mercury.Data
{
	public class FormationBehaviourDefinition
	{
	}
}

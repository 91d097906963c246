// Stand-in for the game's data FormationBehaviourDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data
{
	public class FormationBehaviourDefinition : DatatableElement
	{
		public bool CombatFormationOnly;
	}
}
